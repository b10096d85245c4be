using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Binding context of a PopupMenu: the entries, the title and the command that closes it.
    /// </summary>
    public interface IPopupMenuHost<T>
    {
        ObservableCollection<T> AllMenuItems { get; }

        string MenuTitle { get; }

        ICommand DismissMenu { get; }
    }
}
