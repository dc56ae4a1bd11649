// Stand-in for Blazorise: when Validations runs its validators.
namespace Blazorise;

public enum ValidationMode { Auto, Manual }
