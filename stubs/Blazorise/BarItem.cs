// Stand-in for Blazorise: an item of a bar.
namespace Blazorise;

public class BarItem : ElementComponent
{
    protected override string ClassNames => "nav-item";
}
