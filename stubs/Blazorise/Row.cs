// Stand-in for Blazorise: a grid row.
namespace Blazorise;

public class Row : ElementComponent
{
    protected override string ClassNames => "row";
}
