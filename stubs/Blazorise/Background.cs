// Stand-in for Blazorise: background colour of a bar.
namespace Blazorise;

public enum Background { Primary }
