/*
 * Holds the selected role as a string and can announce changes as an INotifyPropertyChanged.
 */
using Core.Authentication;
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    public interface RoleDefinitionsDataStore : System.ComponentModel.INotifyPropertyChanged
    {
        string SelectedRole { get; set; }
    }
}
