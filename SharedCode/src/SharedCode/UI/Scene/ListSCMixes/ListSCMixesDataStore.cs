/*
 * Holds the selected concrete mix and the open mode, and can announce changes as an
 * INotifyPropertyChanged.
 */
using Core.DAL;
using Core.DAL.DBModel;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ListSCMixes
{
    public interface ListSCMixesDataStore : System.ComponentModel.INotifyPropertyChanged
    {
        ConcreteMix SelectedConcreteMix { get; set; }
        OpenType OpenFor { get; set; }
    }
}
