// Stand-in for Blazorise: a grid column.
namespace Blazorise;

public class Column : ElementComponent
{
    protected override string ClassNames => "col";
}
