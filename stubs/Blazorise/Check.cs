// Stand-in for Blazorise: checkbox with its label, raising CheckedChanged.
namespace Blazorise;

public class Check<T> : ComponentBase
{
    [Parameter] public T Checked { get; set; }
    [Parameter] public EventCallback<T> CheckedChanged { get; set; }
    [Parameter] public Expression<Func<T>> CheckedExpression { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "form-check");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "form-check-input");
        builder.AddAttribute(5, "checked", Checked is bool isChecked && isChecked);
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
        builder.AddContent(7, " ");
        builder.AddContent(8, ChildContent);
        builder.CloseElement();
    }

    /// <summary>
    /// Only bool and bool? work, because the stub only reads and produces bool values.
    /// </summary>
    private Task OnChange(ChangeEventArgs args) => CheckedChanged.InvokeAsync((T)(object)(args.Value is bool value && value));
}
