/*
 * Fields shared by the stored view models: a string _id, an Active flag that is true on new
 * instances, and who and when stamps for creation and update.
 */
using System;

namespace UserAttendanceApp.ViewModel
{
    public class BaseModel
    {
        public string _id { get;set; }
        public bool? Active { get; set; } = true;
        public string CreatedBy { get; set; }
        public DateTime? CreateDate { get; set; }
        
        public string UpdatedBy { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
