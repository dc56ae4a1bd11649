// Stand-in for Blazorise: a table row.
namespace Blazorise;

public class TableRow : ElementComponent
{
    protected override string TagName => "tr";
}
