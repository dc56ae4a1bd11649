// Stand-in for Blazorise: the header of a card.
namespace Blazorise;

public class CardHeader : ElementComponent
{
    protected override string ClassNames => "card-header";
}
