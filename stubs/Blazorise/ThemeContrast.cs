// Stand-in for Blazorise: light or dark theme.
namespace Blazorise;

public enum ThemeContrast { Light, Dark }
