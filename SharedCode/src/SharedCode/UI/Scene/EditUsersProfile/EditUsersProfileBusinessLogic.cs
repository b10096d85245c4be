/*
 * Declares the logic for editing a user's profile. Its presenter and router are typed from the
 * Core.UI namespace. It covers loading and updating, asynchronous deletion, an editability check,
 * role picking, and navigation to role definitions, project selection and user management.
 */
using System.Threading.Tasks;
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.EditUsersProfile
{
    public interface EditUsersProfileBusinessLogic : IDetailInteractor
    {
        Core.UI.Scene.EditUsersProfile.EditUsersProfileDisplayLogic Presenter { get; set; }
        Core.UI.Scene.EditUsersProfile.EditUsersProfileRoutingLogic Router { get; set; }
        void NavigateToRoleDefinitions();
        void LoadProfile();
        void Update();
        Task DeleteUser();
        bool IsUserEditable();
        void NavigateToManageUsersPage();
        void PickRole();
        void NavigateToSelectProjects();
    }
}
