/*
 * Router of the mix picker: its one route pops SceneView from its navigation stack, so SceneView
 * must be set first.
 */
namespace SharedCode.UI.Scene.ListSCMixes
{
    public class ListSCMixesRouter : ListSCMixesRoutingLogic, ListSCMixesDataPassing
    {
        public ListSCMixesDataStore DataStore { get; set; }

        public ListSCMixesPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView.Navigation.PopAsync();
        }
    }
}
