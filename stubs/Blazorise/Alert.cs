// Stand-in for Blazorise: alert that renders nothing until Show() is called.
namespace Blazorise;

public class Alert : ElementComponent
{
    private bool visible;
    [Parameter] public Color Color { get; set; }

    protected override bool IsShown => visible;
    protected override string ClassNames => "alert alert-" + Color.ToString().ToLowerInvariant();

    protected override void AddContent(RenderTreeBuilder builder) => AddCascadedContent(builder, this);

    // Renders the content again, so it reads the current message.
    public void Show()
    {
        visible = true;
        _ = InvokeAsync(StateHasChanged);
    }

    // For CloseButton, whose click re-renders this alert.
    internal void Close() => visible = false;
}
