// Stand-in for Blazorise: dropdown in a bar; Visible says whether it is open.
namespace Blazorise;

public class BarDropdown : ElementComponent
{
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

    protected override string ClassNames => Visible ? "dropdown show" : "dropdown";

    protected override void AddContent(RenderTreeBuilder builder) => AddCascadedContent(builder, this);

    // Opens or closes the dropdown; called by BarDropdownToggle.
    internal async Task Toggle()
    {
        Visible = !Visible;
        await VisibleChanged.InvokeAsync(Visible);
        StateHasChanged();
    }
}
