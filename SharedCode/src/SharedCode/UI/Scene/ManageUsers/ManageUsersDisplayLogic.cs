/*
 * Declares the manage users presenter: a titled more menu, filter fields, setting the list view
 * from a user list, an awaitable user list load, and a switch that allows project-access toggling.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ManageUsers
{
    public interface ManageUsersDisplayLogic : IPresenter
    {
        void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems);
        FilterFormFileds FilterFormFileds { get; set; }
        void SetListView(List<ManageUsersList> user);
        Task GetUserList();
        void AllowSwitchProjectAccess(bool allow);
    }
}
