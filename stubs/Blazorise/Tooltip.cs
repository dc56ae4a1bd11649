// Stand-in for Blazorise: shows Text as the title of its content.
namespace Blazorise;

public class Tooltip : ElementComponent
{
    [Parameter] public string Text { get; set; }

    protected override string TagName => "span";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "title", Text);
}
