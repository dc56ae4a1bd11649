// Stand-in for Blazorise: the body of a card.
namespace Blazorise;

public class CardBody : ElementComponent
{
    protected override string ClassNames => "card-body";
}
