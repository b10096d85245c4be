/*
 * Sets up the Xamarin.Forms application and responds to its lifecycle events. The constructor
 * loads the XAML and initializes the shadow renderer. OnStart configures navigation, shows the
 * "Splash" root page, adjusts the scanning type for each app variant, subscribes message handlers
 * and configures Sentry. OnSleep broadcasts "application_sleep", marks the app inactive, clears
 * per-session flags and unsubscribes all handlers, which OnResume subscribes again.
 * InitBackgroundServices starts storage migration, uploads and the heartbeat at most once per
 * process.
 */
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;
using Sharpnado.Shades;
using Core.UI.Utility;
using Core.UI.SyncTasks;

namespace Core.UI
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so the guard is shared by all App instances; it is set before any work starts,
        /// so later calls skip everything.
        /// </summary>
        static bool isInitialized;
        public App()
        {
            InitializeComponent();
            Initializer.Initialize(false,
                               false,
                               null,
                               "ShadowsRenderer");
        }
        public static async Task InitBackgroundServices()
        {
            if (!isInitialized)
            {
                isInitialized = true;
                AppProperties.Instance().MigrateToNewStorage();
                Core.UI.SyncTasks.AzureImageUpladingTaskManager.StartTimerForUploadAllImages(300, true);
                Core.UI.SyncTasks.AzureFileUpladingTaskManager.UploadBackupRealmFile();
                HeartBeat.Instance().Start();
            }
        }
        protected override void OnStart()
        {
            // Handle when your app starts
            DiagnosticTool.DiagnoseApp("ios=<ios-app-secret>;uwp=<uwp-app-secret>;android=<android-app-secret>");
            Core.UI.Utility.ConfigureNavigationPages.ConfigureNavigation();

            // MainPage is replaced only when the navigation service returns a page; otherwise it
            // keeps its current value.
            var rootPage = ServiceLocator.GetService<INavigationService>().SetRootPage("Splash");

            if (rootPage != null)
            {
                MainPage = rootPage;
            }
            ;

            // SmartRock and QC only downgrade FromFileOrBLE to BLEOnly and keep any other choice,
            // while SDL is always forced to BLEOnly.
            if (GlobalValues.App == AppType.SmartRock || GlobalValues.App == AppType.QC)
            {
                if (AppSettingValues.GetScanningType() == ScanningType.FromFileOrBLE)
                {
                    AppSettingValues.SetScanningType(ScanningType.BLEOnly);
                }
            }
            else if (GlobalValues.App == AppType.SDL)
            {
                AppSettingValues.SetScanningType(ScanningType.BLEOnly);
            }

            // Until the terms are accepted, the stored sensor type is set to BLEOnly on every
            // start.
            if (!AppProperties.Instance().IsTermAndConditionAccepted)
            {
                AppProperties.Instance().SensorType = (int)Core.Utility.SensorType.BLEOnly;
            }

            MessagingManager.Instance().SubscribeSendMessageEvent();
            AppMessageSubscriptionCenter.Instance().SubscribeAll();

            DiagnosticTool.ConfigureSentry();
        }
        protected override void OnSleep()
        {
            // This broadcast goes out before UnsubscribeAll, while the subscriptions made in
            // OnStart or OnResume are still active.
            MessagingCenter.Send<object, object>(this, "application_sleep", null);

            GlobalValues.AppStatus = AppStatus.Inactive;
            // These flags are cleared so the next session starts without them.
            GlobalValues.BLEDisableInThisSession = false;
            GlobalValues.LocationDisableInThisSession = false;
            GlobalValues.LocationForbiddenInThisSession = false;

            AppMessageSubscriptionCenter.Instance().UnsubscribeAll();
            // Handle when your app sleeps
        }
        protected override void OnResume()
        {
            GlobalValues.AppStatus = AppStatus.Active;
            // Restores the subscriptions that OnSleep removed.
            AppMessageSubscriptionCenter.Instance().SubscribeAll();
            // Handle when your app resumes
            if(Account.Current.IsAnonymous)
            {
                ShareHelper.ImportAsync();
            }
        }
    }
}
