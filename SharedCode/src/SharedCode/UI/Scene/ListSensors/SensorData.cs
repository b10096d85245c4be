/*
 * Holds process-wide static state: an observable list of displayed sensors and a flag starting
 * false.
 */
using System.Collections.ObjectModel;

namespace SharedCode.UI.Scene.ListSensors
{
    public static class SensorData
    {
        /// <summary>
        /// Adding or removing items raises CollectionChanged for any subscriber.
        /// </summary>
        public static ObservableCollection<DisplayedSensor> SensorsToUpdate = new ObservableCollection<DisplayedSensor>();
        public static bool ExecuteCalculation = false;
    }
}
