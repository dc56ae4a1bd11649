// Stand-in for Blazorise: the body of a field, sized by ColumnSize.
namespace Blazorise;

public class FieldBody : ElementComponent
{
    [Parameter] public FluentColumn ColumnSize { get; set; }

    protected override string ClassNames => ColumnSize?.ToString();
}
