// Stand-in for Blazorise: <input type="date"> raising DateChanged.
namespace Blazorise;

public class DatePicker<T> : ComponentBase
{
    [Parameter] public T Date { get; set; }
    [Parameter] public EventCallback<T> DateChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "date");
        builder.AddAttribute(2, "class", "form-control");
        // This stub displays only DateTime values, whereas Blazorise's DatePicker also accepts
        // types such as DateTimeOffset.
        builder.AddAttribute(3, "value", Date is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null);
        builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
    }

    private Task OnChange(ChangeEventArgs args)
    {
        if (DateTime.TryParseExact(args.Value?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            return DateChanged.InvokeAsync((T)(object)date);
        // A cleared input can only be reported when T allows null.
        return default(T) == null ? DateChanged.InvokeAsync(default) : Task.CompletedTask;
    }
}
