// Stand-in for Blazorise: screen size at which a bar expands.
namespace Blazorise;

public enum Breakpoint { Desktop, Tablet }
