/*
 * Routes the producers' mix list back, or forward to the location filter page, through SceneView's
 * navigation, which must be set before either route runs.
 */
using Core.UI.Scene.ListSRMixesFilter;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSRMixesFilter;

namespace SharedCode.UI.Scene.ListProducerMixes
{
    public class ListProducerMixesRouter : IRouter, ListProducerMixesDataPassing
    {
        public ListProducerMixesDataStore DataStore { get; set; }

        public ListProducerMixesPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView.Navigation.PopAsync();
        }

        /// <summary>
        /// The filter page edits the filter fields of the given store in place.
        /// </summary>
        public void RouteToFilterPage(ListSRMixesFilterDataStore filterDataStore)
        {
            var page = new ListSRMixesFilterPage(new ListSRMixesFilterRouter { DataStore = filterDataStore });
            // The push is animated on the list's own stack, so leaving the filter page returns
            // here.
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
