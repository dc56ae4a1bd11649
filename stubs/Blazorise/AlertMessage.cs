// Stand-in for Blazorise: the bold message of an alert.
namespace Blazorise;

public class AlertMessage : ElementComponent
{
    protected override string TagName => "strong";
}
