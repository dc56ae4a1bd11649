// Stand-in for Blazorise: a table header cell.
namespace Blazorise;

public class TableHeaderCell : ElementComponent
{
    [Parameter] public int? ColumnSpan { get; set; }

    protected override string TagName => "th";

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(10, "colspan", ColumnSpan);
}
