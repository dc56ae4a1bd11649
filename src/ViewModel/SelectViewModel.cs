/*
 * A pair of strings, text and value, with no id or audit fields.
 */
namespace UserAttendanceApp.ViewModel
{
    public class SelectViewModel
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
