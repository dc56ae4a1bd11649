// Stand-in for Blazorise: margin or padding class, e.g. Margin.Is4.OnY is "my-4".
namespace Blazorise;

public sealed class FluentSpacing
{
    private readonly string prefix;
    private readonly string size;
    private string side = string.Empty;

    internal FluentSpacing(string prefix, string size) => (this.prefix, this.size) = (prefix, size);

    /// <summary>
    /// Only x and y sides exist here; Blazorise also offers top, bottom, start and end.
    /// </summary>
    public FluentSpacing OnX => OnSide("x");
    public FluentSpacing OnY => OnSide("y");

    private FluentSpacing OnSide(string value)
    {
        side = value;
        return this;
    }

    public override string ToString() => prefix + side + "-" + size;
}
