// Stand-in for Blazorise: layout mode of a bar.
namespace Blazorise;

public enum BarMode { VerticalInline }
