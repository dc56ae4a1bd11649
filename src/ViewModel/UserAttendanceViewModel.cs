/*
 * Extends an attendance entry with the user's name, surname and role details, plus a ValueChanged
 * flag. ManagerRole is a non-nullable bool here, unlike on RoleViewModel.
 */
namespace UserAttendanceApp.ViewModel
{
    public class UserAttendanceViewModel : AttendanceRegisterViewModel
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string RoleName { get; set; }
        public bool ManagerRole { get; set; }
        public bool ValueChanged { get; set; }
    }
}
