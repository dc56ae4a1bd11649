// Stand-in for Blazorise: modal dialog, hidden until shown.
namespace Blazorise;

public class Modal : ElementComponent
{
    private bool visible;
    protected override bool IsShown => visible;
    protected override string ClassNames => "modal";
    protected override string StyleText => "display:block";

    protected override void AddContent(RenderTreeBuilder builder) => AddCascadedContent(builder, this);

    /// <summary>
    /// Blazorise's Modal also has Show. This stub offers only Hide, and nothing here ever sets
    /// visible to true.
    /// </summary>
    public void Hide()
    {
        visible = false;
        _ = InvokeAsync(StateHasChanged);
    }
}
