/*
 * Closes the filter value picker by popping SceneView. The interactor calls RouteBack after each
 * new pick, so SceneView must already be set.
 */
using SharedCode.UI.Models;
using SmartRock.Scene.ListSRMIxesDefinitions;

namespace SharedCode.UI.Scene.ListSRMIxesDefinitions
{
    public class ListSRMixesDefinitionsRouter : IRouter, ListSRMixesDefintionsDataPassing
    {
        public ListSRMixesDefinitonsDataStore DataStore { get; set; }

        public ListSRMixesDefinitionsPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView.Navigation.PopAsync();
        }
    }
}
