// Stand-in for Blazorise: the content of a layout's side column.
namespace Blazorise;

public class LayoutSiderContent : ElementComponent
{
    protected override string ClassNames => "layout-sider-content";
}
