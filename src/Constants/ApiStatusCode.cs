namespace UserAttendanceApp.Constants
{
    /// <summary>
    /// HTTP status codes that the pages compare API responses against.
    /// </summary>
    public enum ApiStatusCode
    {
        Status200OK = 200
    }
}
