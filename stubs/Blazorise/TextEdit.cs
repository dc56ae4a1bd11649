// Stand-in for Blazorise: text input raising TextChanged as the user types.
namespace Blazorise;

public class TextEdit : ComponentBase
{
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public EventCallback<string> TextChanged { get; set; }
    [Parameter] public Expression<Func<string>> TextExpression { get; set; }
    [Parameter] public bool Disabled { get; set; }

    // Attributes such as onchange, put on the input as they are.
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddAttribute(2, "class", "form-control");
        builder.AddAttribute(3, "placeholder", Placeholder);
        builder.AddAttribute(4, "disabled", Disabled);
        builder.AddAttribute(5, "value", Text);
        // TextChanged fires on every keystroke; Blazorise's Role and ReadOnly parameters are
        // missing here.
        builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.CloseElement();
    }

    private Task OnInput(ChangeEventArgs args) => TextChanged.InvokeAsync(args.Value?.ToString());
}
