// Stand-in for Blazorise: how a bar collapses.
namespace Blazorise;

public enum BarCollapseMode { Small }
