// Stand-in for Blazorise: page layout; with Sider its children sit side by side.
namespace Blazorise;

public class Layout : ElementComponent
{
    [Parameter] public bool Sider { get; set; }

    protected override string ClassNames => Sider ? "layout layout-has-sider" : "layout";
    protected override string StyleText => Sider ? "display:flex" : "flex:1 1 auto";
}
