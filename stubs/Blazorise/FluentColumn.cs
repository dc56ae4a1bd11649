// Stand-in for Blazorise: column size chain, e.g. IsFull.OnTablet.Is6.OnDesktop.
namespace Blazorise;

public sealed class FluentColumn
{
    private readonly List<string> classNames = new();
    private string size;

    public FluentColumn IsFull => WithSize("12");
    public FluentColumn Is1 => WithSize("1");
    public FluentColumn Is2 => WithSize("2");
    public FluentColumn Is3 => WithSize("3");
    public FluentColumn Is4 => WithSize("4");
    public FluentColumn Is5 => WithSize("5");
    public FluentColumn Is6 => WithSize("6");

    // Each applies the size before it: tablet is Bootstrap md, desktop is lg.
    public FluentColumn OnTablet => OnBreakpoint("md");
    /// <summary>
    /// Only tablet and desktop breakpoints exist here; Blazorise also has mobile, widescreen and
    /// full HD.
    /// </summary>
    public FluentColumn OnDesktop => OnBreakpoint("lg");

    private FluentColumn WithSize(string value)
    {
        if (size != null)
            classNames.Add("col-" + size);
        size = value;
        return this;
    }

    private FluentColumn OnBreakpoint(string breakpoint)
    {
        classNames.Add("col-" + breakpoint + "-" + (size ?? "12"));
        size = null;
        return this;
    }

    public override string ToString() => string.Join(" ", size == null ? classNames : classNames.Append("col-" + size));
}
