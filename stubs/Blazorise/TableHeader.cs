// Stand-in for Blazorise: the head of a table.
namespace Blazorise;

public class TableHeader : ElementComponent
{
    [Parameter] public ThemeContrast ThemeContrast { get; set; }

    protected override string TagName => "thead";
    protected override string ClassNames => ThemeContrast == ThemeContrast.Dark ? "table-dark" : "table-light";
}
