/*
 * Handles navigation for the edit-profile scene: it holds the data store shared with the presenter
 * and the hosting page, and goes back by popping that page's navigation stack.
 */
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.EditProfile
{
    public class EditProfileRouter : EditProfileRoutingLogic, EditProfileDataPassing
    {
        public EditProfileRouter() { }

        public EditProfileDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            // ScenePage must be set before this is called; the returned pop task is not awaited.
            ScenePage.Navigation.PopAsync();
        }

    }
}
