using System;

namespace UserAttendanceApp.Services
{
    /// <summary>
    /// Verifies or completes the attendance of FirstUserSearch and everyone below them on a date.
    /// </summary>
    public class VerifyCompleteAttendanceRequest
    {
        public string UserId { get; set; }
        public DateTime AttendanceDate { get; set; }
        public string FirstUserSearch { get; set; }
        public bool HasCompleteRights { get; set; }
        public bool IsVerifier { get; set; }
    }
}
