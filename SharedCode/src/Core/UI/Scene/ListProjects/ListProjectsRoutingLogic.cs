/*
 * Navigation out of the project list. Four routes take the next screen's data store: the section
 * list, the new project form, project user management and profile editing. User management and
 * company creation take no arguments. It also shows a support dialog for a project, given its name
 * and UUID.
 */
using Core.DAL.DBModel;
using Core.UI.Scene.ListSections;
using Core.UI.Scene.NewProject;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ManageUsers;


namespace Core.UI.Scene.ListProjects
{
    public interface ListProjectsRoutingLogic : IRouter
    {
		void RouteToListSections (ListSectionsDataStore nextDataStore);
        void RouteToNewProject(NewProjectDataStore nextDataStore);

        void DisplaySupportDialog(string projectName, string projectUUID);

        void RouteToManageProjectUsersPage(ManageUsersDataStore nextDataStore);
        void RouteToEditProfile(EditProfileDataStore nextDataStore);

        void RouteToUserManagement();

        void RouteToCreateNewCompany();
    }
}
