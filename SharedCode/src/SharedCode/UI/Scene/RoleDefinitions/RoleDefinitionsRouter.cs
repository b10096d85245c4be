using Xamarin.Forms;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    /// <summary>
    /// Routing logic of the role picker; it also carries the interactor to the presenter.
    /// </summary>
    public class RoleDefinitionsRouter : RoleDefinitionsRoutingLogic, RoleDefinitionsDataPassing
    {
        public RoleDefinitionsDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }
    }
}
