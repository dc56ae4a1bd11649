// Stand-in for Blazorise: padding sizes (Bootstrap "p" classes).
namespace Blazorise;

public static class Padding
{
    public static FluentSpacing Is4 => new FluentSpacing("p", "4");
}
