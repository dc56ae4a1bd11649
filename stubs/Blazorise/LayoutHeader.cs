// Stand-in for Blazorise: the header of a layout.
namespace Blazorise;

public class LayoutHeader : ElementComponent
{
    [Parameter] public bool Fixed { get; set; }

    protected override string TagName => "header";
    protected override string ClassNames => Fixed ? "layout-header layout-header-fixed" : "layout-header";
}
