// Stand-in for Blazorise: the brand area of a bar.
namespace Blazorise;

public class BarBrand : ElementComponent
{
    protected override string ClassNames => "navbar-brand";
}
