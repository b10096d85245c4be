/*
 * Declares the invite user scene's logic. Cancel, save and the existing-email check are
 * asynchronous, and the role list is fetched as strings. It also covers role picking, navigation
 * to role definitions and project selection, and a query for the page it was reached from.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Core.Authentication.Model.AccountTypes;

namespace SharedCode.UI.Scene.InviteUser
{
    public interface InviteUserBusinessLogic : IDetailInteractor
    {
        InviteUserDisplayLogic Presenter { get; set; }
        InviteUserRoutingLogic Router { get; set; }
        Task CancelAsync();
        Task SaveAsync();
        Task CheckForExistingEmail();
        void NavigateToRoleDefinitions();
        string PageNavigatedFrom();
        Task<List<string>> GetRolesList();
        void PickRole();
        void NavigateToSelectProjects();
    }
}
