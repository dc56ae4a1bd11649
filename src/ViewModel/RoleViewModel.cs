/*
 * A named role with a description and a nullable flag marking it as a manager role.
 */
namespace UserAttendanceApp.ViewModel
{
    public class RoleViewModel : BaseModel
    {
        public string RoleName { get; set; }
        public string Description { get; set; }
        public bool? ManagerRole { get; set; }
    }
}
