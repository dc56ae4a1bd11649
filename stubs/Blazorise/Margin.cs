// Stand-in for Blazorise: margin sizes (Bootstrap "m" classes).
namespace Blazorise;

public static class Margin
{
    public static FluentSpacing Is4 => new FluentSpacing("m", "4");
}
