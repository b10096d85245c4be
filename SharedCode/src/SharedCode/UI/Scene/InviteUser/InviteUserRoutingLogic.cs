/*
 * Declares three routes out of the invite user scene: role definitions, project selection and user
 * management. Project selection takes the selection interactor itself rather than a data store.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.RoleDefinitions;
using SharedCode.UI.Scene.SelectProjects;

namespace SharedCode.UI.Scene.InviteUser
{
    public interface InviteUserRoutingLogic : IRouter
    {
        void RouteRoleDefinitions(RoleDefinitionsDataStore nextDataStore);
        void RouteSelectProjects(SelectProjectsInteractor dataStore);
        void RouteToManageUsersPage(ManageUsersDataStore nextDataStore);
    }
}
