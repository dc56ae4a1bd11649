// Stand-in for Blazorise: <input type="time"> raising TimeChanged.
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise;

public class TimeEdit<T> : ComponentBase
{
    [Parameter] public T Time { get; set; }
    [Parameter] public EventCallback<T> TimeChanged { get; set; }
    [Parameter] public Expression<Func<T>> TimeExpression { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public EventCallback<FocusEventArgs> OnFocus { get; set; }

    // Step in seconds; 0 leaves the browser's default.
    [Parameter] public int Step { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "time");
        builder.AddAttribute(2, "class", "form-control");
        builder.AddAttribute(3, "disabled", Disabled);
        if (Step > 0)
            builder.AddAttribute(4, "step", Step);
        builder.AddAttribute(5, "value", Time is TimeSpan time ? time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) : null);
        builder.AddAttribute(6, "onfocus", OnFocus);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
    }

    // An empty or unreadable input gives null (default for a non-nullable T).
    private Task OnChange(ChangeEventArgs args) => TimeChanged.InvokeAsync(
        TimeSpan.TryParse(args.Value?.ToString(), CultureInfo.InvariantCulture, out var time) ? (T)(object)time : default);
}
