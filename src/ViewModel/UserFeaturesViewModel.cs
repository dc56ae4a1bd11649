/*
 * A named feature with a description, which UserViewModel lists by id in UserFeatureIds.
 */
namespace UserAttendanceApp.ViewModel
{
    public class UserFeaturesViewModel : BaseModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
