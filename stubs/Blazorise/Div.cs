// Stand-in for Blazorise: a plain div.
namespace Blazorise;

public class Div : ElementComponent
{

}
