/*
 * Declares contracts for a settings page. Its presenter exposes one SettingsPageFields object, its
 * interactor sets up the page and handles a tap on user settings, and its router can open the
 * profile page. The interactor extends no shared base interface.
 */
using Xamarin.Forms;
using Syncfusion.SfListView.XForms;
using Core.DAL.DBModel;
using Core.Utility;
using SmartRock.Annotations;

namespace SharedCode.UI.Scene.Settings
{
    // MARK: - Presenter's Interface
    public interface SettingsPageDisplayLogic : SharedCode.UI.Models.IPresenter
    {
        SettingsPageFields Fields { get; set; }
    }

    // MARK: - Interactor's Interface
    public interface SettingsPageBusinessLogic
    {
        SettingsPageDisplayLogic Presenter { get; set; }
        SettingsPageRoutingLogic Router { get; set; }
        void Setup();

        void OnTappedUserSettings();
    }

    // MARK: - Data Passing
    public interface SettingsPageDataPassing
    {
        SettingsPageDataStore DataStore { get; set; }
    }

    // MARK: - Router's Interface
    public interface SettingsPageRoutingLogic : SharedCode.UI.Models.IRouter
    {
        void RouteToMyProfilePage();
    }
}
