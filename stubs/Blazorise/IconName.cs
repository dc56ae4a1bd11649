// Stand-in for Blazorise: icons that BarIcon can draw.
namespace Blazorise;

public enum IconName { Dashboard }
