// Stand-in for Xamarin.Forms.Forms of the Android platform assembly: Init installs the headless
// platform services, device info, system styles and property store, and registers the exported
// renderers and effects of the loaded assemblies.
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AContext = global::Android.Content.Context;
using ABundle = global::Android.OS.Bundle;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object gate = new object();

        public static bool IsInitialized { get; private set; }

        // The context given to the last Init (the activity, or the application for a service).
        public static AContext Context { get; private set; }

        // The main thread's context when Init was first called, for hosts without a main Looper.
        internal static SynchronizationContext InitContext { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags((IReadOnlyList<string>)flags);

        public static void Init(AContext activity, ABundle bundle)
        {
            lock (gate)
            {
                Context = activity;
                if (IsInitialized) return;
                InitContext = SynchronizationContext.Current;
                Device.PlatformServices = new AndroidPlatformServices();
                Device.Info = new AndroidDeviceInfo(activity);
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
                DependencyService.Register<IDeserializer, Deserializer>();
                // The platform's own renderers first; the exported ones of the app may replace them.
                Registrar.Registered.Register(typeof(DatePicker), typeof(DatePickerRenderer));
                Registrar.Registered.Register(typeof(TimePicker), typeof(TimePickerRenderer));
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                IsInitialized = true;
            }
        }
    }
}
