/*
 * Holds the selected threshold, open mode and source page name, and can announce changes as an
 * INotifyPropertyChanged.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ListThresholds
{
    public interface ListThresholdsDataStore : System.ComponentModel.INotifyPropertyChanged
    {
        ParameterThreshold SelectedThreshold { get; set; }
        OpenType OpenFor { get; set; }
        string NavigatedFrom { get; set; }
    }
}
