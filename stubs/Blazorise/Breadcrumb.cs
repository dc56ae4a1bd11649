// Stand-in for Blazorise: a breadcrumb trail.
namespace Blazorise;

public class Breadcrumb : ElementComponent
{
    protected override string TagName => "ol";
    protected override string ClassNames => "breadcrumb";
}
