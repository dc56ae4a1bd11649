// Stand-in for Blazorise: <select> whose SelectItem children are its options.
namespace Blazorise;

/// <summary>
/// No Multiple or SelectedValues here, unlike Blazorise, so only a single value can be chosen.
/// </summary>
public class Select<T> : ElementComponent
{
    [Parameter] public T SelectedValue { get; set; }
    [Parameter] public EventCallback<T> SelectedValueChanged { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string Style { get; set; }

    protected override string TagName => "select";
    protected override string ClassNames => "form-select";
    protected override string StyleText => Style;

    protected override void AddAttributes(RenderTreeBuilder builder)
    {
        builder.AddAttribute(10, "disabled", Disabled);
        // Blazor keeps this value until the matching option has been added.
        builder.AddAttribute(11, "value", SelectItem<T>.ToOptionValue(SelectedValue));
        builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
    }

    private Task OnChange(ChangeEventArgs args)
    {
        var text = args.Value?.ToString();
        return SelectedValueChanged.InvokeAsync(string.IsNullOrEmpty(text) ? default : Parse(text));
    }

    /// <summary>
    /// Convert.ChangeType cannot make enum values, which Blazorise's Select accepts, so an enum T
    /// throws here.
    /// </summary>
    private static T Parse(string text) =>
        (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
}
