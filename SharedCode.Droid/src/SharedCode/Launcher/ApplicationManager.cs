/*
 * Boots the Android side of the app once per process. SetupApplication initializes Xamarin.Forms
 * and then runs a fixed series of static setup steps. These steps fill global values, plug Android
 * implementations into delegate fields of shared code, register services with ServiceLocator, and
 * configure diagnostics, culture, push notifications and hub scheduling. SetupAndroidActivity is a
 * separate step run for each activity instance: it binds plugins and dialogs to that activity,
 * styles its window and records the screen size in density-independent pixels. The file also
 * declares an Android service that runs a cloud sync with a cancellation token when it is started.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;

using SharedCode.Utility.Services.Droid;
using Core.Utility;
using Core.UI;
using Core.UI.Utility;
using Core.UI.SyncTasks;
using Core.Utility.Dialog;
using Core.Utility.Services;

using SRInterface = Core.Utility.Services;
using DAL = Core.DAL.APICloudServices;

using SharedCode.Utility.Services;
using UDE = SharedCode.Utility.UserDialogs;
using Core.DAL.APICloudServices;
using Core.Utility.Services;
using SharedCode.Utility;
using SharedCode.SmartHub;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Android.App.Job;
using Plugin.FirebasePushNotification;
using Android.Graphics;
using Core.Utility.Messages;

namespace SharedCode.Launcher
{
    public static class ApplicationManager
    {
        /// <summary>
        /// Static flag set by the first SetupApplication call; later calls in the same process
        /// return at once, so a recreated activity does not repeat this setup. It is neither locked
        /// nor ever reset.
        /// </summary>
        private static bool _isInited;

        public static void SetupApplication(Context context, Bundle savedInstanceState = null)
        {
            if (_isInited)
            {
                return;
            }
            _isInited = true;

            // Flags have to be set before Forms.Init to take effect; they turn on the experimental
            // Forms features named here.
            Forms.SetFlags(
            "Shell_Experimental","Visual_Experimental", "CollectionView_Experimental", "Brush_Experimental"
            );

            Forms.Init(context, savedInstanceState);

            // Runs after Forms.Init because later steps depend on it; for example,
            // CultureInfoSetUp resolves ILocalize through DependencyService.
            AppTypeSetup();
            DiagnoseSetup();
            PlatformSetup();
            LibrariesSetup();
            DelegationsSetup();
            ServicesSetup();
            CultureInfoSetUp();
            DiagnosticTool.ConfigureSentry();
            PushnotificationSetup(context);
            SmartHubSetup();
            // Gives the shared DevicePermission class a delegate bound to this context, so shared
            // code can ask whether high location accuracy is enabled.
            DevicePermission.FuncCheckLocationAccuracy = new DevicePermissionServiceDelegate(context).IsHighLocationAccuracy;
        }

        private static void DiagnoseSetup()
        {
            DiagnosticTool.DiagnoseApp("ios=<ios-app-secret>;uwp=<uwp-app-secret>;android=<android-app-secret>");
        }

        public static void ExecuteLongRuningTaskAndroid(Context context)
        {
        }

        private static void OnExpiration()
        {

        }

        /// <summary>
        /// OnBind returns null, so this service cannot be bound and is used only through start
        /// requests.
        /// </summary>
        [Service]
        public class LongRunningSyncTaskService : Service
        {
            CancellationTokenSource _cts;

            public override void OnCreate()
            {
                base.OnCreate();
            }

            public override IBinder OnBind(Intent intent)
            {
                return null;
            }

            public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
            {
                // Each start request creates a new token source and overwrites the field, so
                // OnDestroy reaches only the token of the most recent request.
                _cts = new CancellationTokenSource();

                SyncCloudTaskManager.SyncAll(_cts.Token);

                // Sticky asks Android to recreate the service after its process is killed and call
                // OnStartCommand again, possibly with a null intent.
                return StartCommandResult.Sticky;
            }

            public override void OnDestroy()
            {
                // A service destroyed without ever receiving a start request has no token source
                // and skips cancellation.
                if (_cts != null) {
                    _cts.Token.ThrowIfCancellationRequested();
                    _cts.Cancel();
                }

                base.OnDestroy();
            }

        }

        /// <summary>
        /// Fills the hub task manager's four action fields with the Android foreground service and
        /// job scheduler calls, so shared code can start, stop and schedule hub work without
        /// touching Android types.
        /// </summary>
        private static void SmartHubSetup()
        {
            SyncHubTaskManager.StartForegroundSmartHubServiceAction = SmartHubServiceProvider.StartSmartHubService;
            SyncHubTaskManager.StopForegroundSmartHubServiceAction = SmartHubServiceProvider.StopSmartHubService;
            SyncHubTaskManager.StartAndScheduleAction = SmartHubJobScheduler.StartAndSchedule;
            SyncHubTaskManager.StopScheduleAction = SmartHubJobScheduler.StopSchedule;
        }


        public static void PushnotificationSetup(Context options) {

            // Notification channels exist only from API 26, so the default channel id and name are
            // set only there.
            if ((int) Android.OS.Build.VERSION.SdkInt >= 26) {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";

            }

            // Registers PushNotificationHandler, which gives each notification the logo as its
            // small icon and makes a tap reopen MainActivity.
            FirebasePushNotificationManager.Initialize(options, new PushNotification.PushNotificationHandler(Resource.Drawable.logo, typeof(MainActivity)), false, true, true);
        }

        private static void AppTypeSetup()
        {
            GlobalValues.App = AppType.SmartRock;
        }

        private static void PlatformSetup()
        {
            IOSSetup();
            AndroidSetup();
        }

        private static void IOSSetup()
        {

        }

        private static void AndroidSetup() {
            GlobalValues.RootPath = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
        }

        /// <summary>
        /// Must run after an Application object exists, because it reads
        /// Xamarin.Forms.Application.Current; MainActivity calls it right after LoadApplication, on
        /// every OnCreate.
        /// </summary>
        public static void SetupAndroidActivity(Activity activity) {
            // Set first because the window flag change further down reads the activity back
            // through this plugin.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;

            var bitmap = BitmapFactory.DecodeResource(activity.Resources, Resource.Drawable.ic_logo_sandbox);

            // The recent-apps entry shows the app type name, the sandbox logo bitmap and a fixed
            // color.
            activity.SetTaskDescription(new ActivityManager.TaskDescription(GlobalValues.App.ToString(), bitmap, Android.Graphics.Color.ParseColor("#1F5631")));
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            activity.SetTheme(Resource.Style.MyTheme);

            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Status bar color and system bar background drawing need API 21; older devices keep
            // the theme's bars.
            if ((int)Build.VERSION.SdkInt >= 21) {
                activity.Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)SystemUiFlags.Visible;
                activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                activity.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1F5631"));
            }
            activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
            // Both dialog implementations get a lambda that returns this activity, so they stay
            // bound to the activity passed to the latest call.
            Acr.UserDialogs.UserDialogs.Instance = new UDE.GTUserDialogsImpl(() => activity);
            UserDialogsExtention.Instance = new UDE.GTUserDialogsImplExtention(() => activity);

            int width = activity.Resources.DisplayMetrics.WidthPixels;
            int heigth = activity.Resources.DisplayMetrics.HeightPixels;
            // Converts pixels to dp by subtracting half a pixel and dividing by density; for
            // example, 1080 px at density 3.0 gives (1080 - 0.5) / 3 ≈ 359.83 dp.
            double widthScreenDps = (width - 0.5f) / activity.Resources.DisplayMetrics.Density;
            double heightScreenDps = (heigth - 0.5f) / activity.Resources.DisplayMetrics.Density;
            DeviceManager.ScreenSize.Width = widthScreenDps;
            DeviceManager.ScreenSize.Height = heightScreenDps;

            // Hands the launching intent to the push plugin, so a notification tap that started
            // this activity gets processed.
            FirebasePushNotificationManager.ProcessIntent(activity, activity.Intent, true);
        }

        /// <summary>
        /// Initializes third-party renderers, the image loader and certificate validation; it is
        /// reached only through the one-time SetupApplication.
        /// </summary>
        private static void LibrariesSetup()
        {
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("<syncfusion-license-key>");
            ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            FFImageLoading.ImageService.Instance.Initialize();
            CertficateValidation.Init();
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
        }

        /// <summary>
        /// A single image delegator instance backs all five image delegates below.
        /// </summary>
        private static void DelegationsSetup()
        {
            var imgManipulatorDelegate = new FuncImageManipulateDelegator();
            ImageManipulator.FuncSquareImage = imgManipulatorDelegate.SquareImage;
            ImageManipulator.FuncResizeImage = imgManipulatorDelegate.ResizeImage;
            ImageManipulator.FuncConvertPngToJpeg = imgManipulatorDelegate.ConvertPngToJpeg;

            ImageCreator.FuncCreateImage = imgManipulatorDelegate.CreateImage;
            ImageCreator.FuncCreateImageStream = imgManipulatorDelegate.CreateImageStream;

            Encryptor.FuncMD5Encrypt = new EncryptionDelegator().MD5Encrypt;

            // Photos come from the camera app or the photo picker; null when the user cancels.
            Core.Utility.Custom.ImagePicker.ImagePicker.FuncTakePhoto = () => OpenPhotoAsync(Xamarin.Essentials.MediaPicker.CapturePhotoAsync());
            Core.Utility.Custom.ImagePicker.ImagePicker.FuncPickPhoto = () => OpenPhotoAsync(Xamarin.Essentials.MediaPicker.PickPhotoAsync());
        }

        /// <summary>
        /// Returns null when the picker yields no file, and otherwise the opened read stream, which
        /// the caller then owns and has to dispose.
        /// </summary>
        private static async System.Threading.Tasks.Task<System.IO.Stream> OpenPhotoAsync(System.Threading.Tasks.Task<Xamarin.Essentials.FileResult> photo)
        {
            var file = await photo;
            return file == null ? null : await file.OpenReadAsync();
        }

        /// <summary>
        /// Registers one instance for each interface; the cloud authentication entry reuses the
        /// CloudServiceManager.Current singleton instead of creating a new instance.
        /// </summary>
        private static void ServicesSetup()
        {
            ServiceLocator.RegisterService<Core.BLE.Services.IBLEServiceManager>(new Core.BLE.Services.BLEServiceManager());
            ServiceLocator.RegisterService<IKeyboardHelper>(new KeyboardHelper());
            ServiceLocator.RegisterService<Core.Authentication.Services.IHttpMessageHandlerFactory>(new HttpMessageHandlerFactory());
            ServiceLocator.RegisterService<SRInterface.IFileManagerHelper>(new FileManagerHelper());
            ServiceLocator.RegisterService<IAppInfo>(new AppInfo());
            ServiceLocator.RegisterService<Core.Utility.Services.INavigationService>(new ViewNavigationService());
            ServiceLocator.RegisterService<ILocalStorage>(new LocalStorage());
            ServiceLocator.RegisterService<Core.Authentication.CloudAuthenticationServices.ICloudAuthenticationServiceManager>(CloudServiceManager.Current);
            ServiceLocator.RegisterService<IDeviceInformation>(new DeviceInformation());
            ServiceLocator.RegisterService<Core.Utility.Services.IBattery>(new Battery());
            ServiceLocator.RegisterService<Core.Utility.Services.IDevicePermission>(new DevicePermission());
            ServiceLocator.RegisterService<Core.Utility.Services.ISettingsService>(new SettingsServiceAndroid());
            ServiceLocator.RegisterService<Core.Utility.Services.IReceiverManager>(new SharedCode.Utility.Droid.Services.ReceiverManager());
            ServiceLocator.RegisterService<Core.Utility.Services.IPushNotification>(new SRInterface.PushNotification());
        }

        private static void CultureInfoSetUp()
        {
            // Both cultures come from the same ILocalize implementation, queried twice. They apply
            // only to the calling thread, which is the main thread when the call comes from
            // MainActivity.OnCreate.
            System.Threading.Thread.CurrentThread.CurrentCulture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            System.Threading.Thread.CurrentThread.CurrentUICulture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }
    }
}
