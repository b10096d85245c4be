/*
 * Holds the new gradient scene's state. Sensors appear twice, as displayed sensors and as Sensor
 * records, both in observable collections. It also holds the source page name, form fields,
 * gradient and open mode.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using System.Collections.ObjectModel;
using SharedCode.UI.Scene.ListSensors;

namespace SharedCode.UI.Scene.NewGradient
{
    public interface NewGradientDataStore
    {
        ObservableCollection<DisplayedSensor> Sensors { get; set; }
        ObservableCollection<Sensor> SensorList { get; set; }
        string NavigatedFrom { get; set; }
        GradientFormFields GradientFormFields { get; set; }
        Gradient Gradient { get; set; }
        OpenType OpenFor { get; set; }
    }
}
