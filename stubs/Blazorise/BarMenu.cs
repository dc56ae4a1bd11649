// Stand-in for Blazorise: menu of a bar, hidden while the bar is not Visible.
namespace Blazorise;

public class BarMenu : ElementComponent
{
    [CascadingParameter] private Bar ParentBar { get; set; }

    protected override string ClassNames => "navbar-collapse";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "hidden", ParentBar != null && !ParentBar.Visible);
}
