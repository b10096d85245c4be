/*
 * Carries the source page name and the project for the manage users scene.
 */
using Core.Authentication.Model;
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.ManageUsers
{
    public interface ManageUsersDataStore
    {
        string NavigatedFrom { get; set; }
        Project Project { get; set; }
    }
}
