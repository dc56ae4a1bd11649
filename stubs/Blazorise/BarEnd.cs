// Stand-in for Blazorise: the end group of a bar menu.
namespace Blazorise;

public class BarEnd : ElementComponent
{
    protected override string ClassNames => "navbar-nav";
}
