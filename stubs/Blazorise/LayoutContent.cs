// Stand-in for Blazorise: the main content of a layout.
namespace Blazorise;

public class LayoutContent : ElementComponent
{
    [Parameter] public FluentSpacing Padding { get; set; }

    protected override string TagName => "main";
    protected override string ClassNames => ("layout-content " + Padding).Trim();
}
