/*
 * An attendance type with a short code and a description, identified by BaseModel's _id.
 */
namespace UserAttendanceApp.ViewModel
{
    public class AttendanceTypeViewModel : BaseModel
    {
        public string ShortCode { get; set; }
        public string Description { get; set; }
    }
}
