/*
 * Navigation of the gradient graph scene: going back pops SceneView, and a new gradient page is
 * pushed with a router that carries the given data store.
 */
using SharedCode.UI.Scene.NewGradient;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    public class DisplayGradientGraphRouter : DisplayGradientGraphRoutingLogic, DisplayGradientGraphDataPassing
    {
        public DisplayGradientGraphDataStore DataStore { get; set; }

        public DisplayGradientGraphPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView.Navigation.PopAsync();
        }

        public void RouteToNewGradient(NewGradientDataStore nextDataStore)
        {
            // The given store becomes the data store of the new page's router.
            var page = new NewGradientPage(new NewGradientRouter { DataStore = nextDataStore });
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
