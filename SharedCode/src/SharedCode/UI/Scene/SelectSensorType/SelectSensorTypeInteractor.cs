using System;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;
using Account = Core.Authentication.Model.Account;
using Device = Xamarin.Forms.Device;
using System.Threading.Tasks;

namespace SharedCode.UI.Scene.SelectSensorType
{
    /// <summary>
    /// The interactor is responsible for executing business logic as requested by the view controller.
    /// The interactor will use the worker to morph business data into content for the view controller
    /// to display. In this way, the interactor accomplishes what it is required to do by the view
    /// controller, without any knowledge of how the content will be displayed.
    /// </summary>
    public class SelectSensorTypeInteractor : SelectSensorTypeBusinessLogic,
        SelectSensorTypeDataStore
    {
        public SelectSensorTypeRoutingLogic Router { get; set; }
        public SelectSensorTypeDisplayLogic Presenter { get; set; }

        public async Task SetSensorType(SensorType sensorType)
        {
            // Stored as the enum's integer value, so enum values must stay stable across versions.
            AppProperties.Instance().SensorType = (int)sensorType;

            var user = Account.Current;

            // the user is already logged in, so go to the main page
            await ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
        }

        public void UpdateTitle()
        {
            // Null-conditional, so nothing happens if no presenter is attached yet.
            Presenter?.DisplayTitle(StringService.GetLocalizedString("sensor_selection_page_title"), false);
        }
    }
}
