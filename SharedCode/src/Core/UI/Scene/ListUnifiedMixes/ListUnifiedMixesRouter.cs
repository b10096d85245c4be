using ListUnifiedMixesPage = SharedCode.UI.Scene.ListUnifiedMixes.ListUnifiedMixesPage;

namespace Core.UI.Scene.ListUnifiedMixes
{
    /// <summary>
    /// Navigation of the unified mixes page.
    /// </summary>
    public class ListUnifiedMixesRouter : SharedCode.UI.Models.IRouter, ListUnifiedMixesDataPassing
    {
        public ListUnifiedMixesDataStore DataStore { get; set; }
        public ListUnifiedMixesPage SceneView { get; set; }

        /// <summary>
        /// Leaving the list also stops following store changes.
        /// </summary>
        public void RouteBack()
        {
            (DataStore as ListUnifiedMixesBusinessLogic)?.UnsubscripbDBUpdate();
            SceneView?.Navigation.PopAsync();
        }
    }
}
