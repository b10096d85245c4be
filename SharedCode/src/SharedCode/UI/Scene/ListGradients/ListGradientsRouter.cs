/*
 * Navigates away from the gradient list by pushing a new page onto SceneView's navigation stack;
 * each page is built around a fresh router that holds the next scene's data store. The same object
 * is the presenter's data passing, so DataStore must be the interactor before the presenter is
 * created, and SceneView must be set before any route is taken.
 */
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.NewGradient;

namespace SharedCode.UI.Scene.ListGradients
{
    /// <summary>
    /// Router that also carries the data store the presenter uses to reach the interactor.
    /// </summary>
    public class ListGradientsRouter : ListGradientsRoutingLogic, ListGradientsDataPassing
    {
        public ListGradientsDataStore DataStore { get; set; }

        public ListGradientsPage SceneView { get; set; }

        public void RouteBack()
        {
            // The pop is started but not awaited.
            SceneView.Navigation.PopAsync();
        }

        public void RouteToGradient(NewGradientDataStore nextDataStore)
        {
            var page = new NewGradientPage(new NewGradientRouter { DataStore = nextDataStore });
            SceneView.Navigation.PushAsync(page, true);
        }

        public void RouteToGradientGraphPage(DisplayGradientGraphDataStore displayGradientGraphDataStore)
        {
            var page = new DisplayGradientGraphPage(new DisplayGradientGraphRouter { DataStore = displayGradientGraphDataStore });
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
