// Stand-in for Blazorise: ValidateAll() runs the validators of the inputs inside.
namespace Blazorise;

public class Validations : ComponentBase
{
    private readonly List<Func<ValidationStatus>> validators = new();

    // Auto also validates an input when its value changes; Manual only in ValidateAll.
    [Parameter] public ValidationMode Mode { get; set; }
    [Parameter] public bool ValidateOnLoad { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    // Runs every registered validator; false when any of them reports Error.
    public bool ValidateAll()
    {
        var valid = true;
        foreach (var validate in validators.ToArray())
        {
            if (validate() == ValidationStatus.Error)
                valid = false;
        }
        return valid;
    }

    // Called by an input inside; the function validates its current value.
    internal void Register(Func<ValidationStatus> validate) => validators.Add(validate);

    internal void Unregister(Func<ValidationStatus> validate) => validators.Remove(validate);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<Validations>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender && ValidateOnLoad)
            ValidateAll();
    }
}
