/*
 * Moves the user-profile editor to its neighbouring screens through the Xamarin.Forms navigation
 * stack of ScenePage. Each forward route wraps the next data store in a new router, builds the
 * next page around it and pushes it animated. RouteBack pops the editor. ScenePage must be set
 * before any route runs, since every route reads its Navigation.
 */
using Core.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.RoleDefinitions;
using SharedCode.UI.Scene.SelectProjects;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.EditUsersProfile
{
    public class EditUsersProfileRouter : EditUsersProfileRoutingLogic, EditUsersProfileDataPassing
    {
        public EditUsersProfileDataStore DataStore { get; set; }

        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

        public void RouteRoleDefinitions(RoleDefinitionsDataStore nextDataStore)
        {
            var page = new RoleDefinitionsPage(new RoleDefinitionsRouter { DataStore = nextDataStore });
            ScenePage.Navigation.PushAsync(page, true);
        }

        public void RouteSelectProjects(SelectProjectsInteractor dataStore)
        {
            var page = new SelectProjectsPage(new SelectProjectsRouter { DataStore = dataStore });
            ScenePage.Navigation.PushAsync(page, true);
        }

        /// <summary>
        /// Goes back to the user list that opened this page; without one below, a new list is
        /// shown.
        /// </summary>
        public void RouteToManageUsersPage(ManageUsersDataStore nextDataStore)
        {
            var stack = ScenePage.Navigation.NavigationStack;
            // For example, with the stack [user list, editor], Count is 2 and index 0 is a
            // ManageUsersPage, so a pop is enough; with only [editor], a list is built instead.
            if (stack.Count >= 2 && stack[stack.Count - 2] is ManageUsersPage)
            {
                ScenePage.Navigation.PopAsync();
                return;
            }

            var page = new ManageUsersPage(new ManageUsersRouter { DataStore = nextDataStore });
            ScenePage.Navigation.PushAsync(page, true);
            // Removing the editor after the push takes it out of the back path, so back from the
            // new list does not reopen the editor.
            ScenePage.Navigation.RemovePage(ScenePage);
        }
    }
}
