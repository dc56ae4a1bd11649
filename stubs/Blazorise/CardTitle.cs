// Stand-in for Blazorise: the title of a card.
namespace Blazorise;

public class CardTitle : ElementComponent
{
    protected override string ClassNames => "card-title";
}
