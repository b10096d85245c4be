// Stand-in for the Android system side of the host (what ActivityThread and the system services
// do on a device): starts activities and services from intents, drives activity lifecycles, delivers
// broadcasts to registered and manifest receivers, runs scheduled jobs, answers permission requests
// and keeps the dialogs on show. Components are found by their manifest attributes ([Activity],
// [Service], [BroadcastReceiver], [IntentFilter]) in the loaded assemblies. Work is done on the main
// looper when there is one (Looper.PrepareMainLooper), else at once on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public static class ActivityThread
    {
        static readonly object gate = new object();
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly HashSet<string> granted = new HashSet<string>();
        static int lastStartId;

        // Permissions that Android grants only when the user allows them at run time.
        static readonly string[] runtimePermissions =
        {
            "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION",
            "android.permission.ACCESS_BACKGROUND_LOCATION", "android.permission.BLUETOOTH_SCAN",
            "android.permission.BLUETOOTH_CONNECT", "android.permission.CAMERA",
            "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE",
            "android.permission.POST_NOTIFICATIONS",
        };

        // The activity on top of the back stack (resumed unless the app is in the background).
        public static Activity CurrentActivity
        {
            get { lock (gate) return activities.LastOrDefault(); }
        }

        public static IReadOnlyList<Dialog> ShowingDialogs
        {
            get { lock (gate) return dialogs.ToArray(); }
        }

        internal static void RunOnMain(Action action)
        {
            var main = Looper.MainLooper;
            if (main == null) action();
            else main.Run(action);
        }

        // Android hands these to the main thread's queue even when asked from the main thread.
        static void Post(Action action)
        {
            var main = Looper.MainLooper;
            if (main == null) action();
            else main.Enqueue(action, 0, main);
        }

        #region Activities

        internal static void StartActivity(Context from, Intent intent)
        {
            intent = new Intent(intent);
            Post(() =>
            {
                var type = ResolveActivity(intent);
                if (type == null)
                {
                    // Another app's screen (settings, a browser): nothing of this app changes.
                    Console.WriteLine("[android] start " + intent);
                    return;
                }
                Activity existing, top;
                lock (gate)
                {
                    existing = activities.LastOrDefault(a => a.GetType() == type);
                    top = activities.LastOrDefault();
                }
                var flags = intent.Flags;
                if (existing != null && flags.HasFlag(ActivityFlags.ClearTop))
                {
                    FinishAbove(existing);
                    if (flags.HasFlag(ActivityFlags.SingleTop)) DeliverNewIntent(existing, intent);
                    else
                    {
                        Finish(existing, resumeNext: false);
                        Launch(type, intent);
                    }
                }
                else if (existing != null && existing == top && flags.HasFlag(ActivityFlags.SingleTop))
                    DeliverNewIntent(existing, intent);
                else if (existing != null && flags.HasFlag(ActivityFlags.NewTask))
                    BringToFront(top);
                else
                    Launch(type, intent);
            });
        }

        static void Launch(Type type, Intent intent)
        {
            Activity previous;
            lock (gate) previous = activities.LastOrDefault();
            if (previous != null && previous.State == LifecycleState.Resumed) Pause(previous);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            lock (gate) activities.Add(activity);
            activity.State = LifecycleState.Created;
            activity.OnCreate(null);
            activity.State = LifecycleState.Started;
            activity.OnStart();
            Resume(activity);
            if (previous != null && previous.State == LifecycleState.Paused) Stop(previous);
        }

        static void DeliverNewIntent(Activity activity, Intent intent)
        {
            if (activity.State == LifecycleState.Resumed)
            {
                Pause(activity);
                activity.OnNewIntent(intent);
                Resume(activity);
            }
            else
            {
                Restart(activity);
                activity.OnNewIntent(intent);
                Resume(activity);
            }
        }

        static void BringToFront(Activity top)
        {
            if (top == null || top.State == LifecycleState.Resumed) return;
            if (top.State == LifecycleState.Stopped) Restart(top);
            Resume(top);
        }

        static void Restart(Activity activity)
        {
            activity.OnRestart();
            activity.State = LifecycleState.Started;
            activity.OnStart();
        }

        static void Resume(Activity activity)
        {
            activity.State = LifecycleState.Resumed;
            activity.OnResume();
            activity.Window.Attach();
        }

        static void Pause(Activity activity)
        {
            activity.State = LifecycleState.Paused;
            activity.OnPause();
        }

        static void Stop(Activity activity)
        {
            activity.State = LifecycleState.Stopped;
            activity.OnStop();
        }

        static void FinishAbove(Activity activity)
        {
            List<Activity> above;
            lock (gate) above = activities.Skip(activities.IndexOf(activity) + 1).Reverse().ToList();
            foreach (var a in above) Finish(a, resumeNext: false);
        }

        internal static void Finish(Activity activity) => Post(() => Finish(activity, resumeNext: true));

        /// <summary>
        /// Here the finishing activity is stopped and destroyed before the one below resumes; on
        /// Android the one below resumes right after the pause, and the stop and destroy come
        /// later.
        /// </summary>
        static void Finish(Activity activity, bool resumeNext)
        {
            if (activity.State == LifecycleState.Destroyed) return;
            activity.IsFinishing = true;
            if (activity.State == LifecycleState.Resumed) Pause(activity);
            if (activity.State == LifecycleState.Paused || activity.State == LifecycleState.Started) Stop(activity);
            activity.Window.Detach();
            activity.State = LifecycleState.Destroyed;
            activity.OnDestroy();
            Activity next;
            lock (gate)
            {
                activities.Remove(activity);
                next = activities.LastOrDefault();
            }
            if (resumeNext) BringToFront(next);
        }

        // The whole task goes to the background, as the Home button does.
        internal static bool MoveTaskToBack()
        {
            Post(() =>
            {
                var top = CurrentActivity;
                if (top == null) return;
                if (top.State == LifecycleState.Resumed) Pause(top);
                if (top.State == LifecycleState.Paused) Stop(top);
            });
            return true;
        }

        internal static Type ResolveActivity(Intent intent)
        {
            if (intent.Component != null) return ComponentType(intent.Component, typeof(Activity));
            foreach (var type in AppTypes(typeof(Activity)))
            {
                if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryLauncher))
                {
                    if (type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true) return type;
                    continue;
                }
                if (type.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent, activity: true)))
                    return type;
            }
            return null;
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Permissions missing from the list count as granted, though Android has further runtime
        /// permissions, such as those for contacts, the microphone or SMS.
        /// </summary>
        internal static Permission CheckPermission(string permission)
        {
            lock (gate)
                return runtimePermissions.Contains(permission) && !granted.Contains(permission) ? Permission.Denied : Permission.Granted;
        }

        // The headless user allows every permission the app asks for.
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Post(() =>
            {
                lock (gate) granted.UnionWith(permissions);
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray());
            });
        }

        #endregion

        #region Services and jobs

        internal static ComponentName StartService(Intent intent)
        {
            // An intent with no component gives null here, whereas Android throws
            // IllegalArgumentException for an implicit service intent.
            var type = intent.Component != null ? ComponentType(intent.Component, typeof(Service)) : null;
            if (type == null) return null;
            intent = new Intent(intent);
            Post(() =>
            {
                Service service;
                bool created = false;
                lock (gate)
                {
                    if (!services.TryGetValue(type, out service))
                    {
                        services[type] = service = (Service)Activator.CreateInstance(type);
                        created = true;
                    }
                }
                if (created) service.OnCreate();
                service.OnStartCommand(intent, 0, ++lastStartId);
            });
            return intent.Component;
        }

        internal static bool StopService(Intent intent)
        {
            var type = intent.Component != null ? ComponentType(intent.Component, typeof(Service)) : null;
            if (type == null) return false;
            lock (gate)
                if (!services.ContainsKey(type)) return false;
            StopService(type);
            return true;
        }

        internal static void StopService(Type type)
        {
            Post(() =>
            {
                Service service;
                lock (gate)
                {
                    if (!services.Remove(type, out service)) return;
                }
                service.StopForeground(true);
                service.OnDestroy();
            });
        }

        /// <summary>
        /// Each run makes a new service instance whose OnDestroy is never called; on Android the
        /// job service is destroyed once its jobs end.
        /// </summary>
        internal static void RunJob(Type jobServiceType, int jobId)
        {
            Post(() =>
            {
                var service = (Job.JobService)Activator.CreateInstance(jobServiceType);
                service.OnCreate();
                service.OnStartJob(new Job.JobParameters(jobId));
            });
        }

        #endregion

        #region Broadcasts

        internal static Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
                lock (gate) receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            // The battery state is a sticky broadcast: registering for it returns the latest one.
            return filter.HasAction(Intent.ActionBatteryChanged) ? BatteryManager.ReadBatteryChanged() : null;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (gate)
            {
                if (receivers.RemoveAll(r => r.Key == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        internal static void SendBroadcast(Intent intent)
        {
            intent = new Intent(intent);
            Post(() =>
            {
                List<BroadcastReceiver> targets;
                lock (gate)
                    targets = receivers.Where(r => r.Value.HasAction(intent.Action)).Select(r => r.Key).ToList();
                // Manifest receivers here get any matching implicit broadcast; since Android 8.0
                // most implicit broadcasts are not delivered to receivers declared in the
                // manifest.
                foreach (var type in AppTypes(typeof(BroadcastReceiver)))
                {
                    var declared = type.GetCustomAttribute<BroadcastReceiverAttribute>();
                    if (declared != null && declared.Enabled
                        && type.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent, activity: false)))
                        targets.Add((BroadcastReceiver)Activator.CreateInstance(type));
                }
                foreach (var receiver in targets)
                    receiver.OnReceive(Application.Context, intent);
            });
        }

        #endregion

        #region Dialogs

        internal static void DialogShown(Dialog dialog)
        {
            lock (gate) dialogs.Add(dialog);
        }

        internal static void DialogDismissed(Dialog dialog)
        {
            lock (gate) dialogs.Remove(dialog);
        }

        #endregion

        #region Manifest

        static bool Matches(IntentFilterAttribute filter, Intent intent, bool activity)
        {
            if (intent.Action == null || filter.Actions == null || !filter.Actions.Contains(intent.Action)) return false;
            var categories = filter.Categories ?? Array.Empty<string>();
            // An activity started by an implicit intent must declare the DEFAULT category.
            if (activity && !categories.Contains(Intent.CategoryDefault)) return false;
            if (intent.Categories.Any(c => !categories.Contains(c))) return false;
            // Only the data's scheme is compared; Android also matches the host, path and MIME
            // type that a filter declares.
            if (filter.DataScheme == null) return intent.Data == null;
            return intent.Data != null && string.Equals(intent.Data.Scheme, filter.DataScheme, StringComparison.OrdinalIgnoreCase);
        }

        static Type ComponentType(ComponentName component, Type baseType)
            => component.Type != null && baseType.IsAssignableFrom(component.Type)
                ? component.Type
                : AppTypes(baseType).FirstOrDefault(t => t.FullName == component.ClassName
                    || t.GetCustomAttribute<ServiceAttribute>()?.Name == component.ClassName);

        static IEnumerable<Type> AppTypes(Type baseType)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                    if (!type.IsAbstract && !type.ContainsGenericParameters && baseType.IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                        yield return type;
            }
        }

        #endregion
    }
}
