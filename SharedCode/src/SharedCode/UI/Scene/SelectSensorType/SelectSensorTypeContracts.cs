/*
 * Declares the interactor and router contracts for choosing a sensor type. Unlike most sibling
 * scenes, the interactor extends no shared base interface, and setting the type is asynchronous.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SelectSensorType
{
    // MARK: - Interactor's Interface
    public interface SelectSensorTypeBusinessLogic
    {
        SelectSensorTypeRoutingLogic Router { get; set; }
        SelectSensorTypeDisplayLogic Presenter { get; set; }

        Task SetSensorType(Core.Utility.SensorType sensorType);
        void UpdateTitle();
    }

    // MARK: - Data Passing
    public interface SelectSensorTypeDataPassing
    {
        SelectSensorTypeDataStore DataStore { get; set; }
    }

    // MARK: - Router's Interface
    public interface SelectSensorTypeRoutingLogic : SharedCode.UI.Models.IRouter
    {
        /// <summary>
        /// The router receives this scene's own data store type rather than one belonging to the
        /// next page.
        /// </summary>
        void RouteToNextPage(SelectSensorTypeDataStore nextDataStore);
    }
}
