/*
 * Per-role attendance settings with a freeze time and a list of feature strings, plus the common
 * BaseModel fields.
 */
using System.Collections.Generic;

namespace UserAttendanceApp.ViewModel
{
    public class AttendanceConfigurationViewModel : BaseModel
    {
        public string RoleId { get; set; }
        public double FreezeTime { get; set; }
        public List<string> Features { get; set; }
    }
}
