/*
 * Declares the manage users logic: asynchronous cancel, user list fetching and project-access
 * updates, adding, editing and a more menu per user, search, and a query for the page it was
 * reached from.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.InviteUser;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ManageUsers
{
    public interface ManageUsersBusinessLogic : IDetailInteractor
    {
        ManageUsersRoutingLogic Router { get; set; }
        ManageUsersDisplayLogic Presenter { get; set; }
        Task CancelAsync();
        void RouteToAddUser();
        string PageNavigatedFrom();
        void ClickOnMore(ManageUsersFields user);
        Task<List<ManageUsersList>> GetUserList();
        void Edit(ManageUsersFields user);
        void Search();
        /// <summary>
        /// Takes the user and the project-access value as a bool, and returns a Task.
        /// </summary>
        Task UpdateProjectAccess(ManageUsersFields user, bool projectAccess);
    }
}
