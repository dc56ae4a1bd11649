// Stand-in for Blazorise: the start group of a bar menu.
namespace Blazorise;

public class BarStart : ElementComponent
{
    protected override string ClassNames => "navbar-nav me-auto";
}
