/*
 * Navigation from the user profile editor: back, and routes to role definitions and user
 * management, each given that screen's data store. Project selection is the exception: it takes a
 * SelectProjectsInteractor as its data store argument.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.RoleDefinitions;
using SharedCode.UI.Scene.SelectProjects;


namespace Core.UI.Scene.EditUsersProfile
{
    public interface EditUsersProfileRoutingLogic : IRouter
    {
        void RouteRoleDefinitions(RoleDefinitionsDataStore  nextDataStore);

        void RouteToManageUsersPage(ManageUsersDataStore nextDataStore);
        void RouteSelectProjects(SelectProjectsInteractor dataStore);

    }
}
