using System.Collections.Generic;

namespace UserAttendanceApp.Services
{
    /// <summary>
    /// One document of a bulk upsert, keyed by field name.
    /// </summary>
    public class AddModuleRequest : Dictionary<string, object>
    {
    }
}
