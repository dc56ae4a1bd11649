// Stand-in for Blazorise: how Autocomplete matches typed text.
namespace Blazorise.Components;

public enum AutocompleteFilter { Contains }
