// Stand-in for Blazorise: a field label.
namespace Blazorise;

public class FieldLabel : ElementComponent
{
    protected override string TagName => "label";
    protected override string ClassNames => "form-label";
}
