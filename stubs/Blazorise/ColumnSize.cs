// Stand-in for Blazorise: starting points of column size chains.
namespace Blazorise;

public static class ColumnSize
{
    public static FluentColumn IsFull => new FluentColumn().IsFull;
    public static FluentColumn Is1 => new FluentColumn().Is1;
    public static FluentColumn Is2 => new FluentColumn().Is2;
    public static FluentColumn Is3 => new FluentColumn().Is3;
    public static FluentColumn Is4 => new FluentColumn().Is4;
    public static FluentColumn Is5 => new FluentColumn().Is5;
    /// <summary>
    /// Only sizes 1 to 6 and full exist here; Blazorise also has Is7 to Is12.
    /// </summary>
    public static FluentColumn Is6 => new FluentColumn().Is6;
}
