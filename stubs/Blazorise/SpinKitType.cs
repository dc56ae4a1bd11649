// Stand-in for Blazorise: kind of loading spinner.
namespace Blazorise.SpinKit;

public enum SpinKitType { CircleFade }
