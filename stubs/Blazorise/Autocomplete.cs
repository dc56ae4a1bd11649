// Stand-in for Blazorise: text input listing the matching items of Data.
namespace Blazorise.Components;

public class Autocomplete<TItem, TValue> : ComponentBase, IDisposable
{
    private string text;
    private string lastSelectedText;
    private TValue selectedValue;
    private bool listOpen;
    private ValidationStatus status;
    private string errorText;

    [CascadingParameter] private Validations ParentValidations { get; set; }
    [Parameter] public IEnumerable<TItem> Data { get; set; }
    [Parameter] public Func<TItem, string> TextField { get; set; }
    [Parameter] public Func<TItem, TValue> ValueField { get; set; }
    [Parameter] public EventCallback<TValue> SelectedValueChanged { get; set; }
    [Parameter] public string SelectedText { get; set; }
    [Parameter] public EventCallback<string> SelectedTextChanged { get; set; }
    [Parameter] public AutocompleteFilter Filter { get; set; }
    [Parameter] public Action<ValidatorEventArgs> Validator { get; set; }
    [Parameter] public string Placeholder { get; set; }

    // Attributes such as oninput; oninput is called from this input's own handler.
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void OnInitialized() => ParentValidations?.Register(Validate);

    protected override void OnParametersSet()
    {
        // Only a new SelectedText replaces the text; re-renders keep what the user typed.
        if (SelectedText != lastSelectedText)
        {
            lastSelectedText = SelectedText;
            text = SelectedText;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "autocomplete");
        builder.OpenElement(2, "input");
        builder.AddMultipleAttributes(3, Attributes?.Where(attribute => attribute.Key != "oninput"));
        builder.AddAttribute(4, "type", "text");
        builder.AddAttribute(5, "class", status == ValidationStatus.Error ? "form-control is-invalid" : "form-control");
        builder.AddAttribute(6, "placeholder", Placeholder);
        builder.AddAttribute(7, "value", text);
        builder.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.CloseElement();
        if (listOpen && !string.IsNullOrEmpty(text) && Data != null && TextField != null)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dropdown-menu show");
            // Filter is ignored in this stub, which lists every item whose text contains the typed
            // text, ignoring case. Blazorise instead matches items according to Filter.
            foreach (var item in Data.Where(item => TextField(item)?.Contains(text, StringComparison.OrdinalIgnoreCase) == true))
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "dropdown-item");
                builder.AddAttribute(13, "style", "cursor:pointer");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => Choose(item)));
                builder.AddContent(15, TextField(item));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        if (status == ValidationStatus.Error)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "invalid-feedback");
            builder.AddAttribute(18, "style", "display:block");
            builder.AddContent(19, errorText);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task OnInput(ChangeEventArgs args)
    {
        text = args.Value?.ToString();
        listOpen = true;
        // The page's own oninput cannot sit on the input beside this handler, so it is called here.
        if (Attributes != null && Attributes.TryGetValue("oninput", out var handler) && handler is EventCallback<ChangeEventArgs> callback)
            await callback.InvokeAsync(args);
    }

    private async Task Choose(TItem item)
    {
        text = TextField(item);
        selectedValue = ValueField != null ? ValueField(item) : default;
        listOpen = false;
        if (ParentValidations == null || ParentValidations.Mode == ValidationMode.Auto)
            Validate();
        await SelectedTextChanged.InvokeAsync(text);
        await SelectedValueChanged.InvokeAsync(selectedValue);
    }

    // Runs Validator on the selected value and shows its error text.
    private ValidationStatus Validate()
    {
        if (Validator == null)
            return ValidationStatus.None;
        var args = new ValidatorEventArgs(selectedValue);
        Validator(args);
        status = args.Status;
        errorText = args.ErrorText;
        _ = InvokeAsync(StateHasChanged);
        return status;
    }

    public void Dispose() => ParentValidations?.Unregister(Validate);
}
