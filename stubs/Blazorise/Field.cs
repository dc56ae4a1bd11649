// Stand-in for Blazorise: a form field group.
namespace Blazorise;

public class Field : ElementComponent
{
    [Parameter] public bool Horizontal { get; set; }
    [Parameter] public string Style { get; set; }

    protected override string ClassNames => Horizontal ? "mb-3 row" : "mb-3";
    protected override string StyleText => Style;
}
