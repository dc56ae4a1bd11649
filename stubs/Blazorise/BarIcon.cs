// Stand-in for Blazorise: an icon in a bar, drawn as an <i> element.
namespace Blazorise;

public class BarIcon : ComponentBase
{
    [Parameter] public IconName IconName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "i");
        builder.AddAttribute(1, "class", "icon icon-" + IconName.ToString().ToLowerInvariant());
        builder.AddAttribute(2, "aria-hidden", "true");
        builder.CloseElement();
    }
}
