/*
 * Holds the gradient graph scene's shared inputs (sensors, threshold, gradient and a save-button
 * flag), and as an INotifyPropertyChanged it can announce changes to them.
 */
using Core.DAL.DBModel;
using System.Collections.Generic;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    public interface DisplayGradientGraphDataStore : System.ComponentModel.INotifyPropertyChanged
    {
        List<Sensor> SensorList { get; set; }
        ParameterThreshold Threshold { get; set; }
        bool DisplaySaveButton { get; set; }
        Gradient Gradient { get; set; }

    }
}
