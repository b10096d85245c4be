// Stand-in for Mono.Android's Android.Content.Context and ContextWrapper: every context of the
// headless app shares one package, one set of system services and the host in ActivityThread.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string BatteryService = "batterymanager";
        public const string BluetoothService = "bluetooth";
        public const string InputMethodService = "input_method";
        public const string JobSchedulerService = "jobscheduler";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        static readonly object servicesGate = new object();
        static Bluetooth.BluetoothManager bluetoothManager;
        static Views.InputMethods.InputMethodManager inputMethodManager;
        static Android.App.Job.JobScheduler jobScheduler;
        static Locations.LocationManager locationManager;
        static NotificationManager notificationManager;

        Resources.Theme theme;

        public virtual Context ApplicationContext => Application.Context;

        public virtual Resources Resources => Resources.System;

        public virtual Resources.Theme Theme => theme ??= Resources.NewTheme();

        public virtual string PackageName => PackageManager.HostPackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (servicesGate)
            {
                switch (name)
                {
                    case BatteryService: return new OS.BatteryManager();
                    case BluetoothService: return bluetoothManager ??= new Bluetooth.BluetoothManager();
                    case InputMethodService: return inputMethodManager ??= new Views.InputMethods.InputMethodManager();
                    case JobSchedulerService: return jobScheduler ??= new Android.App.Job.JobScheduler();
                    case LocationService: return locationManager ??= new Locations.LocationManager();
                    case NotificationService: return notificationManager ??= new NotificationManager();
                    default: return null;
                }
            }
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
            => SharedPreferences.Open(name);

        public virtual Permission CheckSelfPermission(string permission) => ActivityThread.CheckPermission(permission);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
            => ActivityThread.RegisterReceiver(receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => ActivityThread.UnregisterReceiver(receiver);

        public virtual void SendBroadcast(Intent intent) => ActivityThread.SendBroadcast(intent);

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent);

        public virtual ComponentName StartService(Intent service) => ActivityThread.StartService(service);

        /// <summary>
        /// Forwards to the same start as StartService. Android also requires a service started this
        /// way to call StartForeground soon after or it is stopped with an error, which this stub
        /// does not enforce.
        /// </summary>
        public virtual ComponentName StartForegroundService(Intent service) => ActivityThread.StartService(service);

        public virtual bool StopService(Intent name) => ActivityThread.StopService(name);
    }

    /// <summary>
    /// Android's ContextWrapper takes a base context and forwards every call to it; this empty one
    /// takes none and keeps Context's shared behaviour.
    /// </summary>
    public class ContextWrapper : Context
    {
    }
}
