// Stand-in for Blazorise: items of a BarDropdown, shown only while it is open.
namespace Blazorise.Bootstrap;

public class BarDropdownMenu : ElementComponent
{
    [CascadingParameter] private BarDropdown ParentDropdown { get; set; }

    protected override bool IsShown => ParentDropdown == null || ParentDropdown.Visible;
    protected override string ClassNames => "dropdown-menu show";
}
