/*
 * Tutorial screen state: the sensor type, the current form fields, a Section, an integer page key
 * and the IsComingFromSensor flag.
 */
using Core.DAL.DBModel;
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.SR3Tutorials
{
    public interface TutorialsDataStore
    {
        SensorType SensorType { get; set; }
        TutorialsFormFields TutorialsFields { get; set; }
        Section Section { get; set; }

        int PageKey { get; set; }
        bool IsComingFromSensor { get; set; }
    }
}
