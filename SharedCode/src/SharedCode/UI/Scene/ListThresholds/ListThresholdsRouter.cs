/*
 * Moves the threshold list scene either back, by popping its page, or forward to the threshold
 * editor, whose new router receives the next data store before the editor page is built.
 */
using Core.UI.Scene.NewThreshold;
using SharedCode.UI.Scene.NewThreshold;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListThresholds
{
    public class ListThresholdsRouter : ListThresholdsRoutingLogic, ListThresholdsDataPassing
    {
        /// <summary>
        /// SceneView must be set before either route is called, since both routes use its
        /// Navigation without checking for null.
        /// </summary>
        public ListThresholdsDataStore DataStore { get; set; }

        public ListThresholdsPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView.Navigation.PopAsync();
        }

        /// <summary>
        /// The threshold editor is a modal page with its own navigation bar.
        /// </summary>
        public void RouteToNewThreshold(NewThresholdDataStore nextDataStore)
        {
            var page = new NewThresholdPage(new NewThresholdRouter { DataStore = nextDataStore });
            SceneView.Navigation.PushModalAsync(new NavigationPage(page));
        }
    }
}
