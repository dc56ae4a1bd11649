// Stand-in for Blazorise: a link in a bar dropdown.
namespace Blazorise;

public class BarDropdownItem : ElementComponent
{
    [Parameter] public string To { get; set; }

    protected override string TagName => "a";
    protected override string ClassNames => "dropdown-item";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "href", To);
}
