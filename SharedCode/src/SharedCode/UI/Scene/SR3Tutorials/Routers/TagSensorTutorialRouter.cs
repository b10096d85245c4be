using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SR3Tutorials.Routers
{
    // This class is responsible for routing back with segue or passing data to the next scene
    // See https://clean-swift.com/clean-swift-ios-architecture/ for more detail
    public class TagSensorTutorialRouter : TagSensorTutorialRoutingLogic, IRouter, TagSensorTutorialDataPassing
    {
        public Page ScenePage { get; set; }
        public TutorialsDataStore DataStore { get; set; }

        #region Route Back

        /// <summary>
        /// Pops this scene off the navigation stack without awaiting, so callers return before the
        /// back animation finishes; ScenePage must be set first or this throws.
        /// </summary>
        public void RouteBack()
        {           
            this.ScenePage.Navigation.PopAsync();
        }
        #endregion
    }
}
