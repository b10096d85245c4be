/*
 * Moves between the filter page and the definitions picker. Going back pops the filter page; going
 * forward builds a definitions page whose router carries the given data store and pushes it,
 * animated, onto the filter page's navigation stack.
 */
using SharedCode.UI.Scene.ListSRMIxesDefinitions;
using SmartRock.Scene.ListSRMIxesDefinitions;
using ListSRMixesFilterPage = SharedCode.UI.Scene.ListSRMixesFilter.ListSRMixesFilterPage;

namespace Core.UI.Scene.ListSRMixesFilter
{
    /// <summary>
    /// Navigation of the mixes filter page.
    /// </summary>
    public class ListSRMixesFilterRouter : ListSRMixesFilterRoutingLogic, ListSRMixesFilterDataPassing
    {
        public ListSRMixesFilterDataStore DataStore { get; set; }
        public ListSRMixesFilterPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView?.Navigation.PopAsync();
        }

        public void RouteToDefinitionsPage(ListSRMixesDefinitonsDataStore dataStore)
        {
            var page = new ListSRMixesDefinitionsPage(new ListSRMixesDefinitionsRouter
            {
                DataStore = dataStore
            });
            // SceneView must be set before this call, since it is used here without a null check.
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
