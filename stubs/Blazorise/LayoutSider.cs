// Stand-in for Blazorise: the side column of a layout.
namespace Blazorise;

public class LayoutSider : ElementComponent
{
    protected override string TagName => "aside";
    protected override string ClassNames => "layout-sider";
}
