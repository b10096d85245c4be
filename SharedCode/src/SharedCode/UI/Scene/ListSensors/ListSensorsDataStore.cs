/*
 * Holds the sensor list scene's shared state: section, open mode, source page name, gradient and
 * the selected displayed sensor. As an INotifyPropertyChanged it can announce changes.
 */
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using System;
using SharedCode.UI.Scene.NewSensor;

namespace SharedCode.UI.Scene.ListSensors
{
    public interface ListSensorsDataStore : System.ComponentModel.INotifyPropertyChanged
    {
        Section Section { get; set; }
        OpenType OpenFor { get; set; }
        String NavigatedFrom { get; set; }
        Gradient Gradient { get; set; }
        DisplayedSensor SelectedSensor { get; set; }
    }
}
