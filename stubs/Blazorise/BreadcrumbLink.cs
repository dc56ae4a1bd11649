// Stand-in for Blazorise: breadcrumb link; its attributes reach the <a>.
namespace Blazorise;

public class BreadcrumbLink : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        // A To value stays a raw attribute, not an href.
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
