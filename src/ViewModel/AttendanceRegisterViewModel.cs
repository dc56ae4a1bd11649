/*
 * One attendance entry for a user. The date and time are nullable and held separately as a
 * DateTime and a TimeSpan, and the attendance type, role, manager, region, campaign and user type
 * are referenced by string ids.
 */
using System;

namespace UserAttendanceApp.ViewModel
{
    public class AttendanceRegisterViewModel : BaseModel
    {
        public string UserId {  get; set; }
        public DateTime? AttendanceDate { get; set; }
        public string AttendanceTypeId { get; set; }
        public TimeSpan? AttendanceTime { get; set; }
        public string Notes { get; set; }
        public string CompletedByUserId { get; set; }
        public string VerifiedByUserId { get; set; }
        public DateTime? VerifiedDateTime { get; set; }
        public string RoleId { get; set; }
        public string ManagerUserId { get; set; }
        public string RegionId { get; set; }
        public string CampaignId { get; set; }
        public string UserTypeId {  get; set; }
    }
}
