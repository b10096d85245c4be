/*
 * Registers every route key with its page type on the navigation service that ServiceLocator
 * supplies. The using directives bring those page types into scope, and the alias for
 * NewSensorPage pins that name to the type in SharedCode.UI.Scene.NewSensor. The class has no
 * fields and one static method, so all the work is a single sequence of Configure calls, each
 * pairing a string key with a type. The method reads no input and returns nothing.
 */
using Core.UI.Scene.ListProjects;
using Core.UI.Views;
using Core.UI.Views.SensorPages;
using Core.UI.Views.Tutorials;
using Core.Utility;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Services;
using SharedCode.UI.Scene.About;
using SharedCode.UI.Scene.BuySensor;
using SharedCode.UI.Scene.CompanySelection;
using SharedCode.UI.Scene.ListSections;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.MyProfile;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.Settings;
using SharedCode.UI.Scene.SR3Tutorials;
using SharedCode.UI.Scene.SelectSensorType;
using SharedCode.UI.Scene.SplashScreen;
using SharedCode.UI.Scene.ViewSensorData;
using NewSensorPage = SharedCode.UI.Scene.NewSensor.NewSensorPage;

namespace Core.UI.Utility
{
    public class ConfigureNavigationPages
    {
        /// <summary>
        /// Maps the route keys used by navigation calls to page types, so this must run before any
        /// navigation by key. Renaming a key breaks every caller that uses the old string. Keys
        /// need not match type names: NewSensor opens NewSensorTestingPage, while NewSensorScene
        /// opens NewSensorPage.
        /// </summary>
        public static void ConfigureNavigation()
        {
            // Each line asks ServiceLocator for INavigationService again, so the locator must
            // already be able to supply that service when this method runs.
            ServiceLocator.GetService<INavigationService>().Configure("ViewSensorData", typeof(ViewSensorDataPage));
            ServiceLocator.GetService<INavigationService>().Configure("About", typeof(AboutPage));
            // This key does not match its type name: ActiveProjects opens ListProjectsPage. Only
            // ArchivedProjects leads to ArchivedProjectsPage.
            ServiceLocator.GetService<INavigationService>().Configure("ActiveProjects", typeof(ListProjectsPage));
            ServiceLocator.GetService<INavigationService>().Configure("ArchivedProjects", typeof(ArchivedProjectsPage));
            ServiceLocator.GetService<INavigationService>().Configure("LegalInfo", typeof(LegalInfo));
            ServiceLocator.GetService<INavigationService>().Configure("LoginWebLinks", typeof(LoginWebLinks));
            ServiceLocator.GetService<INavigationService>().Configure("WebLink", typeof(WebLinkPage));
            ServiceLocator.GetService<INavigationService>().Configure("Main", typeof(MainPage));
            ServiceLocator.GetService<INavigationService>().Configure("Master", typeof(MasterPage));
            ServiceLocator.GetService<INavigationService>().Configure("Migration", typeof(MigrationPage));
            // Sections and OldSections lead to different page types. Callers choose the screen by
            // key.
            ServiceLocator.GetService<INavigationService>().Configure("Sections", typeof(ListSectionsPage));
            ServiceLocator.GetService<INavigationService>().Configure("OldSections", typeof(SectionsPage));
            ServiceLocator.GetService<INavigationService>().Configure("Sensors", typeof(SensorsPage));
            ServiceLocator.GetService<INavigationService>().Configure("SensorsScanning", typeof(SensorsScanningPage));
            ServiceLocator.GetService<INavigationService>().Configure("Settings", typeof(SettingsPage));
            ServiceLocator.GetService<INavigationService>().Configure("Splash", typeof(SplashScreenPage));
            ServiceLocator.GetService<INavigationService>().Configure("SRMixes", typeof(SRMixesPage));
            ServiceLocator.GetService<INavigationService>().Configure("SensorPouringTimeSelectionPage", typeof(SensorPouringTimeSelectionPage));
            ServiceLocator.GetService<INavigationService>().Configure("SmartHub", typeof(SmartHubPage));
            ServiceLocator.GetService<INavigationService>().Configure("SensorPouringTimeSelectionPage", typeof(SensorPouringTimeSelectionPage));
            ServiceLocator.GetService<INavigationService>().Configure("Thresholds", typeof(ThresholdsPage));
            // This key does not follow its type name either. NewMaturityCalibration opens
            // NewMixPage, so searching the code for the page name will not find callers that use
            // this key.
            ServiceLocator.GetService<INavigationService>().Configure("NewMaturityCalibration", typeof(NewMixPage));
            ServiceLocator.GetService<INavigationService>().Configure("NewProject", typeof(NewProjectPage));
            ServiceLocator.GetService<INavigationService>().Configure("NewSection", typeof(NewSectionPage));
            ServiceLocator.GetService<INavigationService>().Configure("NewSensor", typeof(NewSensorTestingPage));
            // Because of the alias at the top of the file, NewSensorPage here means the page in
            // SharedCode.UI.Scene.NewSensor.
            ServiceLocator.GetService<INavigationService>().Configure("NewSensorScene", typeof(NewSensorPage));
            ServiceLocator.GetService<INavigationService>().Configure("NewThreshold", typeof(NewThresholdPage));
            // The key spells Walkthrough with a lower-case t, while the type name has a capital T.
            // Callers should use the key exactly as written here.
            ServiceLocator.GetService<INavigationService>().Configure("WalkthroughSwipeView", typeof(WalkThroughSwipeView));
            ServiceLocator.GetService<INavigationService>().Configure("Image", typeof(ImagePage));
            ServiceLocator.GetService<INavigationService>().Configure("TutorialsListView", typeof(TutorialsListView));
            // The key reverses the word order of the type name: QRCodeScanPage opens
            // ScanQRCodePage.
            ServiceLocator.GetService<INavigationService>().Configure("QRCodeScanPage", typeof(ScanQRCodePage));
            // The key has a Page suffix that the type MyProfile lacks.
            ServiceLocator.GetService<INavigationService>().Configure("MyProfilePage", typeof(MyProfile));
            // sensor_type_selection
            ServiceLocator.GetService<INavigationService>().Configure("SelectSensorTypePage", typeof(SelectSensorTypePage));
            ServiceLocator.GetService<INavigationService>().Configure("SR3SwipeViewTutorials", typeof(SR3SwipeViewTutorials));

            // The key is abbreviated: DBUsagePage opens DatabaseUsagePage.
            ServiceLocator.GetService<INavigationService>().Configure("DBUsagePage", typeof(DatabaseUsagePage));
            ServiceLocator.GetService<INavigationService>().Configure("CompanySelectionPage", typeof(CompanySelectionPage));
            ServiceLocator.GetService<INavigationService>().Configure("BuySensorPage", typeof(BuySensorPage));
            ServiceLocator.GetService<INavigationService>().Configure("ManageUsersPage", typeof(ManageUsersPage));
        }
    }
}
