// Stand-in for Blazorise: a table cell.
namespace Blazorise;

public class TableRowCell : ElementComponent
{
    [Parameter] public int? ColumnSpan { get; set; }

    protected override string TagName => "td";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "colspan", ColumnSpan);
}
