using System.Collections.ObjectModel;

namespace Core.Utility.Custom
{
    /// <summary>
    /// A view model offering a list for binding, with its selected row.
    /// </summary>
    public interface IBindedObservableList<T>
    {
        ObservableCollection<T> AllItems { get; }

        T SelectedItem { get; set; }
    }

    /// <summary>
    /// A view model offering a menu for binding.
    /// </summary>
    public interface IBindedObservableMenuList<T>
    {
        ObservableCollection<T> AllMenuItems { get; }
    }
}
