// Stand-in for Blazorise: button raising Clicked; other attributes are passed on.
namespace Blazorise;

public class Button : ComponentBase
{
    [Parameter] public Color Color { get; set; }
    [Parameter] public EventCallback Clicked { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string Style { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddMultipleAttributes(1, Attributes);
        // The type is always button here; Blazorise's Type, Size and Outline parameters are
        // missing.
        builder.AddAttribute(2, "type", "button");
        builder.AddAttribute(3, "class", "btn btn-" + Color.ToString().ToLowerInvariant());
        builder.AddAttribute(4, "style", Style);
        builder.AddAttribute(5, "disabled", Disabled);
        builder.AddAttribute(6, "onclick", Clicked);
        builder.AddContent(7, ChildContent);
        builder.CloseElement();
    }
}
