// Stand-in for Blazorise: caption that opens and closes its BarDropdown.
namespace Blazorise;

public class BarDropdownToggle : ElementComponent
{
    [CascadingParameter] private BarDropdown ParentDropdown { get; set; }

    protected override string TagName => "a";
    protected override string ClassNames => "nav-link dropdown-toggle";
    protected override string StyleText => "cursor:pointer";

    protected override void AddAttributes(RenderTreeBuilder builder)
    {
        if (ParentDropdown != null)
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, ParentDropdown.Toggle));
    }
}
