// Stand-in for Blazorise: button that hides the Alert or Modal it is in.
namespace Blazorise;

public class CloseButton : ComponentBase
{
    [CascadingParameter] private Alert ParentAlert { get; set; }
    [CascadingParameter] private Modal ParentModal { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn-close");
        // The click is handled by the closed component itself, so it re-renders without it.
        if (ParentAlert != null)
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(ParentAlert, (Action)ParentAlert.Close));
        else if (ParentModal != null)
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(ParentModal, ParentModal.Hide));
        builder.AddContent(6, "\u00D7");
        builder.CloseElement();
    }
}
