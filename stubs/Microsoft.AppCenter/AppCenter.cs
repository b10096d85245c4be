// Stand-in for the Microsoft.AppCenter package: AppCenter.Start, the install ID and the log level.
// Nothing is sent anywhere: the services write what they would send to the console (standard error),
// as the SDK's own log does, and the install ID and settings are kept in appcenter.json of the data
// folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None
    }

    public static class AppCenter
    {
        internal const string FileName = "appcenter.json";
        const string KeyInstallId = "installId";

        static readonly HashSet<Type> StartedServices = new HashSet<Type>();

        /// <summary>Messages below this level are not written.</summary>
        public static LogLevel LogLevel { get; set; } = LogLevel.Warn;

        /// <summary>
        /// In this stub appSecret is ignored, unlike the real SDK, which uses it to identify the
        /// app its data belongs to; Start here only records the service types, which TrackEvent and
        /// TrackError then check before they log anything.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (StartedServices)
            {
                foreach (var service in services ?? new Type[0])
                {
                    StartedServices.Add(service);
                }
            }

            Log(LogLevel.Info, $"started with {string.Join(", ", (services ?? new Type[0]).Select(s => s.Name))}");
        }

        /// <summary>
        /// Made once per installation, that is once per data folder.
        /// </summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (StartedServices)
            {
                if (!Guid.TryParse(DataFiles.Get(FileName, KeyInstallId), out var installId))
                {
                    installId = Guid.NewGuid();
                    DataFiles.Set(FileName, KeyInstallId, installId.ToString());
                }

                return Task.FromResult<Guid?>(installId);
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (StartedServices)
            {
                return StartedServices.Contains(service);
            }
        }

        internal static void Log(LogLevel level, string message)
        {
            if (level >= LogLevel && LogLevel != LogLevel.None)
            {
                Console.Error.WriteLine($"[AppCenter {level}] {message}");
            }
        }

        internal static string Describe(IDictionary<string, string> properties)
        {
            return properties == null || properties.Count == 0
                ? string.Empty
                : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        const string KeyEnabled = "analyticsEnabled";

        /// <summary>True unless switched off; the setting is kept across restarts.</summary>
        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(DataFiles.Get(AppCenter.FileName, KeyEnabled) != bool.FalseString);
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            DataFiles.Set(AppCenter.FileName, KeyEnabled, enabled.ToString());
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
            {
                AppCenter.Log(LogLevel.Warn, $"Analytics is not started; event {name} dropped");
                return;
            }

            if (!IsEnabledAsync().Result)
            {
                return;
            }

            AppCenter.Log(LogLevel.Debug, $"event {name}{AppCenter.Describe(properties)}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Crashes)))
            {
                AppCenter.Log(LogLevel.Warn, $"Crashes is not started; error dropped: {exception?.Message}");
                return;
            }

            AppCenter.Log(LogLevel.Error, $"error {exception?.GetType().Name}: {exception?.Message}{AppCenter.Describe(properties)}");
        }
    }
}
