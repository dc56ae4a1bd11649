// Stand-in for Blazorise: result of a validator.
namespace Blazorise;

public enum ValidationStatus { None, Success, Error }
