// Stand-in for Blazorise: Invisible hides a card but keeps its space.
namespace Blazorise;

public enum Visibility { Visible, Invisible }
