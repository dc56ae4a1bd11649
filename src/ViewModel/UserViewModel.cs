/*
 * A user record as stored and cached by AccountService: identity details, employment dates,
 * contact number, employee code, and string ids that link the user to a role, manager, region,
 * campaign, user type and features.
 */
using System;
using System.Collections.Generic;

namespace UserAttendanceApp.ViewModel
{
    public class UserViewModel : BaseModel
    {
        /// <summary>
        /// New instances start with this identity type unless it is set.
        /// </summary>
        public string IdType { get; set; } = "RSA ID";
        public string Name { get; set; }
        public string Surname { get; set; }
        public string IdNumber { get; set; }
        public string AD { get; set; }
        public string ADId { get; set; }
        public string ManagerADId { get; set; }
        public string RoleId { get; set; }
        public string ManagerUserId { get; set; }
        public string RegionId { get; set; }
        public string CampaignId { get; set; }
        public DateTime? JoinDate { get; set; }
        public DateTime? TerminationDate { get; set; }
        public string TerminationReasonId { get; set; }
        public string ContactNumber { get; set; }
        public string EmployeeCode { get; set; }
        public List<string> UserFeatureIds { get; set; }
        public string UserTypeId { get; set; }
    }
}
