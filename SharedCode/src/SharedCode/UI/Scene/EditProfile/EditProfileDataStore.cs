/*
 * Carries the account being edited, a project, and a flag marking the project-access request case.
 */
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.EditProfile
{
    public interface EditProfileDataStore
    {
        Core.Authentication.Model.Account account { get; set; }
        bool IsRequestProjectAccess { get; set; }
        Project Project { get; set; }
    }
}
