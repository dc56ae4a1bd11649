// Stand-in for the attendance API server: the body of POST api/attendance/verify-complete.
namespace UserAttendanceApi;

public class VerifyCompleteRequest
{
    public string UserId { get; set; }
    public DateTimeOffset? AttendanceDate { get; set; }
    public string FirstUserSearch { get; set; }
    public bool HasCompleteRights { get; set; }
    public bool IsVerifier { get; set; }
}
