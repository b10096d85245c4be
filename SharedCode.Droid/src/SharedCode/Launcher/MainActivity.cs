/*
 * Launcher activity that hosts the Xamarin.Forms app, runs the one-time shared setup and the
 * per-activity setup, and turns incoming intents into global values for shared code. On each
 * resume it reads a push notification action extra and a custom-scheme link from the current
 * intent. It stores them in GlobalValues, clears the intent so a later resume does not handle them
 * again, and calls the share helpers. On Android 12 and later it requests the Bluetooth scan and
 * connect permissions; after each permission result it prompts for the settings screen if they are
 * still missing. Unhandled exceptions are reported together with the current account's id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.FirebasePushNotification;
using Sentry;
using User = Sentry.SentryUser;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SharedCode.Launcher
{
    /// <summary>
    /// Screen size and orientation changes are declared as handled, so they do not recreate the
    /// activity; the intent filter lets links with the custom scheme open it.
    /// </summary>
    [Activity(Label = "SmartRock", Icon = "@mipmap/app_icon", Theme = "@style/MyTheme.Splash", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView, Intent.ActionMain }, DataScheme = "smartrock", Categories = new[]{Intent.CategoryDefault, Intent.CategoryBrowsable})]
    public class MainActivity : FormsAppCompatActivity
    {
        // Declared async void so it can await the permission request; activity creation finishes
        // before that request completes.
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            // SetupApplication does its work only once per process, so a recreated activity
            // repeats just the calls around it.
            ApplicationManager.SetupApplication(this, bundle);
            Forms.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            Acr.UserDialogs.UserDialogs.Init(this);
            LoadApplication(new Core.UI.App());	

            ApplicationManager.SetupAndroidActivity(this);
            Syncfusion.XForms.Android.PopupLayout.SfPopupLayoutRenderer.Init();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            // API 31 is Android 12, where Bluetooth scan and connect are runtime permissions.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                await Permissions.RequestAsync<BLEPermissions>();
            }
        }
        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            LogUnhandledException(
                new Exception("TaskSchedulerOnUnobservedTaskException",
                    unobservedTaskExceptionEventArgs.Exception));
        }
        // ExceptionObject can be of any type: the as cast gives a null inner exception when it is
        // not an Exception, but its text still becomes the message.
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            LogUnhandledException(
                new Exception(unhandledExceptionEventArgs.ExceptionObject.ToString(),
                    unhandledExceptionEventArgs.ExceptionObject as Exception));
        }
        private static void LogUnhandledException(Exception exception)
        {
            // Reports with an empty user when no account is signed in, and otherwise with the
            // account UUID as the user id.
            var sentryUser = new User();
            if (Core.Authentication.Model.Account.Current != null)
                sentryUser = new User { Id = Core.Authentication.Model.Account.Current.UUID };
            Core.Utility.DiagnosticTool.LogSentry(exception, sentryUser);
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            // Replaces the activity's intent so that OnResume, which follows, reads the new extras
            // and link instead of the launch intent.
            this.Intent = intent;
        }

        protected override void OnResume() {
            base.OnResume();
            // The action extra is set by the notification handler on the tap intent. A non-null
            // value is stored and the intent cleared, which also skips the link check below for
            // that resume.
            Core.Utility.GlobalValues.PushnotificationAction = this.Intent?.GetStringExtra("action");
            if (Core.Utility.GlobalValues.PushnotificationAction != null) {
                this.Intent = null;
            }
            // On the first resume the status is not yet Inited, so the action stays in
            // GlobalValues and HandleNotificationOpened is not called.
            if (Core.Utility.GlobalValues.AppStatus == Core.Utility.AppStatus.Inited) {
                Core.UI.Utility.PushNotificationCenter.HandleNotificationOpened();
            }
            // The link's authority decides which global URI gets the whole link string: share and
            // share_mix go to ImportUri, valid-invite and invalid-invite go to InvitationUri, and
            // any other authority leaves both untouched.
            var scheme = this.Intent?.Data?.EncodedAuthority;
            if (scheme == "share" || scheme == "share_mix")
            {
                Core.Utility.GlobalValues.ImportUri = new Uri(this.Intent.DataString);
                this.Intent = null;
            }
            else if (scheme == "valid-invite" || scheme == "invalid-invite")
            {
                Core.Utility.GlobalValues.InvitationUri = new Uri(this.Intent.DataString);
                this.Intent = null;
            }
            // Both helpers are called on every resume, whether or not a link was stored on this
            // one.
            Core.UI.Utility.ShareHelper.ImportAsync();
            Core.UI.Utility.ShareHelper.ValidateInviteAsync();
            Core.Utility.GlobalValues.AppStatus = Core.Utility.AppStatus.Inited;
            
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Rechecked after every permission result, not only the Bluetooth one, so the settings
            // prompt can follow any permission dialog.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                CheckNearbyDevicesPermission();
            }
        }

        async void CheckNearbyDevicesPermission()
        {
            var checkPermission = await Permissions.CheckStatusAsync<BLEPermissions>();
            if (checkPermission != PermissionStatus.Granted)
            {
                // Posts on the MessagingCenter channel named message; confirming opens the app
                // settings screen on the main thread, where the user can grant the permission.
                MessagingCenter.Send<object, Core.Utility.Messages.Message>(
                    "MainActivity",
                    "message",
                    new Core.Utility.Messages.Message { Title = Core.Utility.StringService.GetLocalizedString(key: "permission_title_nearby_devices"), Text = Core.Utility.StringService.GetLocalizedString(key: "permission_msg_nearby_devices"), Code = 44, Type = Core.Utility.Messages.MessageType.NotCancelConfirm, OkText = Core.Utility.StringService.GetLocalizedString(key: "all_settings"), ConfirmAction = (confirmed) => {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                    });
                    } });
            }
        }

        // Every read of Resources also refreshes the global ModifyView flag: it is true when
        // scaled density is 3.5 or more. For example, density 3.0 with a 1.3 font scale gives 3.9
        // and sets it.
        public override global::Android.Content.Res.Resources Resources
        {
            get {
                var resources = base.Resources;
                if (resources.DisplayMetrics.ScaledDensity >= 3.5) {
                    Core.Utility.GlobalValues.ModifyView = true;
                    return resources;
                }
                else {
                    Core.Utility.GlobalValues.ModifyView = false;
                    return resources;
                }
            }
        }
    }

    /// <summary>
    /// The two Bluetooth permissions, both marked as runtime, are requested together.
    /// </summary>
    public class BLEPermissions : Permissions.BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var result = new List<(string androidPermission, bool isRuntime)>();
                result.Add((Android.Manifest.Permission.BluetoothScan, true));
                result.Add((Android.Manifest.Permission.BluetoothConnect, true));

                return result.ToArray();
            }
        }
    }
}
