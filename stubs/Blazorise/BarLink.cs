// Stand-in for Blazorise: a link in a bar.
namespace Blazorise;

public class BarLink : ElementComponent
{
    [Parameter] public string To { get; set; }

    protected override string TagName => "a";
    protected override string ClassNames => "nav-link";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "href", To);
}
