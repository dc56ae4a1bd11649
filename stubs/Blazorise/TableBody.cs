// Stand-in for Blazorise: the body of a table.
namespace Blazorise;

public class TableBody : ElementComponent
{
    protected override string TagName => "tbody";
}
