/*
 * Threshold form state: the edited and created ParameterThreshold values, and a flag for arrival
 * from the gradient creation page, with change notifications.
 */
using Core.DAL.DBModel;
using System.ComponentModel;

namespace Core.UI.Scene.NewThreshold
{
    public interface NewThresholdDataStore : INotifyPropertyChanged
    {
        ParameterThreshold Threshold { get; set; }

        ParameterThreshold CreatedThreshold { get; set; }

        bool IsFromCreateGradientPage { get; set; }
    }
}
