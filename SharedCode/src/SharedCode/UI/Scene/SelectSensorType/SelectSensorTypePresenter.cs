using SharedCode.UI.Models;
using Xamarin.Forms;
using SensorType = Core.Utility.SensorType;

namespace SharedCode.UI.Scene.SelectSensorType
{
    /// <summary>
    /// Presenter of the sensor type page; it wires itself to the interactor and router handed
    /// over through the data passing object.
    /// </summary>
    public class SelectSensorTypePresenter : PresenterBase, SelectSensorTypeDisplayLogic
    {
        public SelectSensorTypeBusinessLogic Interactor { get; private set; }
        public SelectSensorTypeRoutingLogic Router { get; private set; }

        public SelectSensorTypePresenter(SelectSensorTypeDataPassing dataPassing)
        {
            Router = dataPassing as SelectSensorTypeRoutingLogic;
            Interactor = dataPassing?.DataStore as SelectSensorTypeBusinessLogic;
            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.UpdateTitle();
            }
        }

        /// <summary>
        /// The parameter is the card's CommandParameter: "0" for the SmartRock 3 card (sensors
        /// tagged by QR code), "1" for the SmartRock 2 card (sensors found over Bluetooth).
        /// </summary>
        public Command SensorTypeSelectionCommand => new Command(async parameter =>
        {
            var sensorType = parameter?.ToString() == "1" ? SensorType.SmartRock2 : SensorType.SR3;
            if (Interactor != null)
            {
                await Interactor.SetSensorType(sensorType);
            }
        });
    }
}
