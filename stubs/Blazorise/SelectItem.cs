// Stand-in for Blazorise: one <option> of a Select.
namespace Blazorise;

public class SelectItem<T> : ElementComponent
{
    [Parameter] public T Value { get; set; }

    protected override string TagName => "option";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "value", ToOptionValue(Value));

    // The text an option carries for a value; null becomes the empty string.
    internal static string ToOptionValue(T value) =>
        value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
}
