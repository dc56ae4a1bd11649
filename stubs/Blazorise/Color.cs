// Stand-in for Blazorise: colours of buttons and alerts.
namespace Blazorise;

public enum Color { Primary, Secondary, Success, Danger, Dark, Link }
