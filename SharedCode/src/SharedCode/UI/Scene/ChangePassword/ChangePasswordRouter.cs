/*
 * Router of the password scene; it only pops ScenePage off its navigation stack.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ChangePassword
{
    public class ChangePasswordRouter : ChangePasswordRoutingLogic, ChangePasswordDataPassing
    {
        public ChangePasswordDataStore DataStore { get; set; }

        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            // The pop is not awaited, and ScenePage must already be set.
            ScenePage.Navigation.PopAsync();
        }
    }
}
