// Stand-in for Blazorise: card; Visibility.Invisible hides it but keeps its space.
namespace Blazorise;

public class Card : ElementComponent
{
    [Parameter] public FluentSpacing Margin { get; set; }
    [Parameter] public Visibility Visibility { get; set; }

    protected override string ClassNames => ("card " + Margin).Trim();
    protected override string StyleText => Visibility == Visibility.Invisible ? "visibility:hidden" : null;
}
