// Stand-in for Blazorise: simple loading indicator.
namespace Blazorise.SpinKit;

public class SpinKit : ComponentBase
{
    [Parameter] public SpinKitType Type { get; set; }
    [Parameter] public bool Centered { get; set; }
    [Parameter] public string Size { get; set; }
    [Parameter] public string Color { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Type is ignored here, and plain text is shown, whereas Blazorise draws the chosen
        // spinner animation.
        var style = "min-height:" + (Size ?? "40px") + ";color:" + (Color ?? "inherit") + (Centered ? ";text-align:center" : string.Empty);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "spinkit");
        builder.AddAttribute(2, "role", "status");
        builder.AddAttribute(3, "style", style);
        builder.AddContent(4, "Loading...");
        builder.CloseElement();
    }
}
