using System.Collections.ObjectModel;
using System.ComponentModel;
using Core.Utility.Custom;
using SharedCode.UI.Scene.ListSensors;

namespace SharedCode.UI.Scene.DisplayBoosterPopup
{
    /// <summary>
    /// Binding context of the sensor list view on the sensor list page (the XAML creates it). It
    /// shows the rows of the scene's presenter, the same collection the booster tile and the
    /// selection work on, and follows the presenter when it replaces that collection (sorting).
    /// </summary>
    public class ListSensorsViewModel : ObservableObject
    {
        private ListSensorsDisplayLogic _presenter;

        /// <summary>
        /// The presenter whose rows are shown; set by the page once the scene is built.
        /// </summary>
        public ListSensorsDisplayLogic Presenter
        {
            get => _presenter;
            set
            {
                if (_presenter is INotifyPropertyChanged oldPresenter)
                {
                    oldPresenter.PropertyChanged -= Presenter_PropertyChanged;
                }
                _presenter = value;
                if (_presenter is INotifyPropertyChanged newPresenter)
                {
                    newPresenter.PropertyChanged += Presenter_PropertyChanged;
                }
                OnPropertyChanged(nameof(Presenter));
                OnPropertyChanged(nameof(SensorsObservableCollection));
            }
        }

        /// <summary>
        /// The rows of the list; empty until a presenter is set.
        /// </summary>
        public ObservableCollection<DisplayedSensor> SensorsObservableCollection =>
            _presenter?.AllItems ?? new ObservableCollection<DisplayedSensor>();

        private void Presenter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ListSensorsDisplayLogic.AllItems))
            {
                OnPropertyChanged(nameof(SensorsObservableCollection));
            }
        }
    }
}
