// Stand-in for Blazorise: button that shows or hides the menu of its Bar.
namespace Blazorise;

public class BarToggler : ComponentBase
{
    [CascadingParameter] private Bar ParentBar { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "navbar-toggler");
        if (ParentBar != null)
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, ParentBar.Toggle));
        builder.AddContent(5, "\u2630");
        builder.CloseElement();
    }
}
