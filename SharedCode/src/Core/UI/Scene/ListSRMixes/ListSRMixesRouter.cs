using SharedCode.UI.Scene.ListProducerMixes;
using ListSRMixesPage = SharedCode.UI.Scene.ListSRMixes.ListSRMixesPage;

namespace Core.UI.Scene.ListSRMixes
{
    /// <summary>
    /// Navigation out of the mixes page.
    /// </summary>
    public class ListSRMixesRouter : ListSRMixesRoutingLogic, ListSRMixesDataPassing
    {
        public ListSRMixesDataStore DataStore { get; set; }
        public ListSRMixesPage SceneView { get; set; }

        /// <summary>
        /// Leaving the list also stops following store changes.
        /// </summary>
        public void RouteBack()
        {
            (DataStore as ListSRMixesBusinessLogic)?.UnsubscripbDBUpdate();
            SceneView?.Navigation.PopAsync();
        }

        public void RouteToProducerMixesPage(ListProducerMixesDataPassing dataPassing)
        {
            var page = new ListProducerMixesPage(dataPassing);
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
