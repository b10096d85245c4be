/*
 * Binding context of the settings page: the constructor takes the router from the data-passing
 * object and the interactor from its data store, wires both to each other and to this presenter,
 * and then calls Setup, which can fill Fields through Presenter. Replacing Fields raises a change
 * so the bound views refresh. Taps on the user settings row go to the interactor.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.Settings
{
    /// <summary>
    /// Binding context of the settings page. The router carries the interactor as its data store.
    /// </summary>
    public class SettingsPagePresenter : PresenterBase, SettingsPageDisplayLogic
    {
        private SettingsPageFields _fields = new SettingsPageFields();

        public SettingsPageDataPassing DataPassing { get; set; }
        public SettingsPageRoutingLogic Router { get; set; }
        public SettingsPageBusinessLogic Interactor { get; set; }

        public SettingsPagePresenter(SettingsPageDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = dataPassing as SettingsPageRoutingLogic;
            // The data store must implement SettingsPageBusinessLogic, or the next line throws.
            Interactor = dataPassing.DataStore as SettingsPageBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;
            // Runs last, because Setup may reach the page through Presenter.
            Interactor.Setup();
        }

        public SettingsPageFields Fields
        {
            get => _fields;
            set
            {
                _fields = value;
                OnPropertyChanged(nameof(Fields));
            }
        }

        /// <summary>
        /// A new Command is built on each read; with no interactor the tap does nothing.
        /// </summary>
        public Command UserSettingsTapCommand => new Command(() => Interactor?.OnTappedUserSettings());
    }
}
