// Stand-in for Mono.Android's Android.App.Activity, Application and ActivityManager: components of
// the headless app whose lifecycles ActivityThread drives.
using System;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    internal enum LifecycleState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Activity : ContextThemeWrapper
    {
        Window window;

        internal LifecycleState State { get; set; }

        internal ActivityManager.TaskDescription TaskDescription { get; private set; }

        public virtual Intent Intent { get; set; }

        public virtual Window Window => window ??= new Window(this);

        public virtual View CurrentFocus => Window.CurrentFocus;

        public bool IsFinishing { get; internal set; }

        public virtual void SetTheme(int resid)
        {
            Theme.StyleResId = resid;
        }

        public void SetTaskDescription(ActivityManager.TaskDescription taskDescription)
        {
            TaskDescription = taskDescription;
        }

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public void RunOnUiThread(Action action) => ActivityThread.RunOnMain(action);

        public virtual void Finish() => ActivityThread.Finish(this);

        /// <summary>
        /// nonRoot is ignored and true is always returned; on Android, a false nonRoot moves the
        /// task only when called from its root activity, and the call otherwise returns false.
        /// </summary>
        public virtual bool MoveTaskToBack(bool nonRoot) => ActivityThread.MoveTaskToBack();

        public virtual void OnBackPressed() => Finish();

        public void RequestPermissions(string[] permissions, int requestCode)
            => ActivityThread.RequestPermissions(this, permissions, requestCode);

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// Android throws SuperNotCalledException when an override of these callbacks skips the
        /// base call, but this stub never checks for it.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }
    }

    public class Application : ContextWrapper
    {
        static readonly object gate = new object();
        static Application instance;

        // The one Application of the process, made on first use as Android makes it at start-up.
        public static Context Context
        {
            get
            {
                lock (gate) return instance ??= new Application();
            }
        }

        // The main thread's context (set up by Looper.PrepareMainLooper), or null before that.
        public static SynchronizationContext SynchronizationContext => Looper.MainLooper?.SynchronizationContext;

        public override Context ApplicationContext => this;
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string label, Android.Graphics.Bitmap icon, int colorPrimary)
            {
                Label = label;
                Icon = icon;
                PrimaryColor = colorPrimary;
            }

            public string Label { get; }
            public Android.Graphics.Bitmap Icon { get; }
            public int PrimaryColor { get; }
        }
    }
}
