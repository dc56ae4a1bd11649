// Stand-in for Blazorise: navigation bar; Visible shows its menu.
namespace Blazorise;

public class Bar : ElementComponent
{
    [Parameter] public Breakpoint Breakpoint { get; set; }
    [Parameter] public Breakpoint NavigationBreakpoint { get; set; }
    [Parameter] public ThemeContrast ThemeContrast { get; set; }
    [Parameter] public BarMode Mode { get; set; }
    [Parameter] public BarCollapseMode CollapseMode { get; set; }
    [Parameter] public Background? Background { get; set; }
    [Parameter] public bool Visible { get; set; } = true;
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

    protected override string TagName => "nav";
    /// <summary>
    /// Only Breakpoint, ThemeContrast and a Primary Background shape the classes here. Mode,
    /// CollapseMode and NavigationBreakpoint are ignored, unlike in Blazorise.
    /// </summary>
    protected override string ClassNames =>
        "navbar navbar-expand-" + (Breakpoint == Breakpoint.Tablet ? "md" : "lg")
        + (ThemeContrast == ThemeContrast.Dark ? " navbar-dark" : " navbar-light")
        + (Background == Blazorise.Background.Primary ? " bg-primary" : string.Empty);

    protected override void AddContent(RenderTreeBuilder builder) => AddCascadedContent(builder, this);

    // Shows or hides the bar's menu; called by BarToggler.
    internal async Task Toggle()
    {
        Visible = !Visible;
        await VisibleChanged.InvokeAsync(Visible);
        StateHasChanged();
    }
}
