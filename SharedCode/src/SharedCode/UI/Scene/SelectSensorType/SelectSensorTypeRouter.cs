using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SelectSensorType
{
    /// <summary>
    /// Router of the sensor type page. After the choice the app starts over at the main page.
    /// </summary>
    public class SelectSensorTypeRouter : SelectSensorTypeRoutingLogic, SelectSensorTypeDataPassing
    {
        public SelectSensorTypeDataStore DataStore { get; set; }

        public Page SceneView { get; set; }

        public void RouteToNextPage(SelectSensorTypeDataStore nextDataStore)
        {
            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
        }

        public void RouteBack()
        {
            SceneView?.Navigation.PopAsync();
        }
    }
}
