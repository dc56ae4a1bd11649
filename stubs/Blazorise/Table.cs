// Stand-in for Blazorise: a table.
namespace Blazorise;

public class Table : ElementComponent
{
    [Parameter] public bool Bordered { get; set; }
    [Parameter] public bool Narrow { get; set; }

    protected override string TagName => "table";
    /// <summary>
    /// Striped, Hoverable and Responsive are missing here.
    /// </summary>
    protected override string ClassNames => "table" + (Bordered ? " table-bordered" : "") + (Narrow ? " table-sm" : "");
}
