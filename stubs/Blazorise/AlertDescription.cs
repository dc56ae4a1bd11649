// Stand-in for Blazorise: the description text of an alert.
namespace Blazorise;

public class AlertDescription : ElementComponent
{
    protected override string TagName => "span";
    protected override string ClassNames => "alert-description";
}
