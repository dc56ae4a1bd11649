// Stand-in for Blazorise: one step of a breadcrumb trail.
namespace Blazorise;

public class BreadcrumbItem : ElementComponent
{
    [Parameter] public bool Active { get; set; }
    [Parameter] public string Style { get; set; }

    protected override string TagName => "li";
    protected override string ClassNames => Active ? "breadcrumb-item active" : "breadcrumb-item";
    protected override string StyleText => Style;
}
