using Syncfusion.SfImageEditor.XForms;

namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// A sensor marker on the floor plan. As editor settings it carries the marker's Bounds on the
    /// image; X and Y are the whole-number position stored on the sensor (Sensor.X, Sensor.Y).
    /// </summary>
    public class FloorPlanPin : CustomViewSettings
    {
        /// <summary>
        /// UUID of the pinned sensor, used to find the sensor again when the marker is tapped or
        /// moved.
        /// </summary>
        public string SensorUUID { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// The sensor's title, shown for the marker.
        /// </summary>
        public string SelectedImageName { get; set; }
    }
}
