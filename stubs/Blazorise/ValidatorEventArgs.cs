// Stand-in for Blazorise: value to validate, with status and error text.
namespace Blazorise;

public class ValidatorEventArgs : EventArgs
{
    public ValidatorEventArgs(object value) => Value = value;

    public object Value { get; }

    public ValidationStatus Status { get; set; }

    public string ErrorText { get; set; }
}
