using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Utility.Properties;
using Core.Utility.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Sentry;
using User = Sentry.SentryUser;
using Xamarin.Forms;
using Core.Utility.Messages;

namespace Core.Utility
{
    /// <summary>
    /// DiagnosticTool event naming rules:
    ///     - Event level should split by "_" (Underscore)
    ///     - Format: COMPONENT_SUBCOMPONENT_ACTION-DESCRIPTION-NOUN
    ///     - Use Upper Case
    ///     - E.g. CALIBRATION_AUTOCALIBRATION_CLICK-AUTOCALIBRATION_STEP1
    /// Important: 
    ///     - Log by the component/action, not the screen.
    ///     - Make a consensus before adding logs
    /// </summary>
    public static class DiagnosticTool
    {
        public static void DiagnoseApp(string appKey = "ios=YOUR_IOS_APPCENTER_SECRET;uwp=YOUR_UWP_APPCENTER_SECRET;android=YOUR_ANDROID_APPCENTER_SECRET")
        {
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
            AppCenter.Start(appKey, typeof(Analytics), typeof(Crashes));

            Analytics.SetEnabledAsync(true);// Enable analytics service
        }

        public static void ConfigureSentry()
        {
            SentrySdk.Init(new SentryOptions()
            {
                Dsn = GetDsn(),
                Environment = GetEnvironment(),
            });
        }

        public static async Task<System.Guid?> GetInstallIdAsync()
        {
            return await AppCenter.GetInstallIdAsync();
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Crashes.TrackError(exception, properties);
            SentrySdk.AddBreadcrumb(exception.Message, "Error", null, properties, BreadcrumbLevel.Error);
        }

        public static async Task<bool> IsEnabledAsync()
        {
            return await Analytics.IsEnabledAsync();
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var uuid = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }
            if (!string.IsNullOrEmpty(uuid) && !properties.ContainsKey("device_uuid"))
            {
                properties.Add("device_uuid", uuid);
            }

            Analytics.TrackEvent(name, properties);
            SentrySdk.AddBreadcrumb(name, "Event", null, properties, BreadcrumbLevel.Info);
        }

        public static void TestNonFatal()
        {
            try
            {
                throw new Exception("TestNonFatal");
            }
            catch (Exception ex)
            {
                TrackError(ex);
            }

        }

        public static void TestNonFatalWithData()
        {
            try
            {
                throw new Exception("TestNonFatalWithData");
            }
            catch (Exception ex)
            {
                var data = new Dictionary<string, string>()
                {
                    { "TestKey", "TestValue" }
                };
                TrackError(ex,data);
            }

        }


        public static void TestCrash()
        {
        }

        public static void LogSentry(Exception exception, User userDetails, IDictionary<string, object> contextProperties = null)
        {
            try
            {
                SentrySdk.ConfigureScope(scope =>
                {
                    scope.SetTag("App Version", ServiceLocator.GetService<IAppInfo>().AppVersion);
                    scope.SetTag("Device UUID",ServiceLocator.GetService<IDeviceInformation>().DeviceUUID);
                    scope.SetExtra("Device Model",DeviceManager.GetModel());
                    scope.SetExtra("Device OS",DeviceManager.GetOSVersion());

                    if(userDetails.Id != null)
                    {
                        scope.User = userDetails;
                        scope.SetTag("User UUID", userDetails.Id);
                    }
                    if(contextProperties != null)
                    {
                        scope.Contexts["properties"] = contextProperties;
                    }
                });
                SentrySdk.CaptureException(exception);
            }
            catch { }
            
        }

        public static void LogEvent( string sender, string eventName , Dictionary<string, string> properties = null)
        {
            string environmentLabel = string.Empty;
            switch (AppProperties.Instance().Environment)
            {
                case "T":
                    environmentLabel = "(T)";
                    break;
                case "D":
                    environmentLabel = "(D)";
                    break;
                case "Local":
                    environmentLabel = "(Local)";
                    break;
                case "Dynamic":
                    environmentLabel = "(DY)";
                    break;
                default:
                    break;
            }
            MessagingCenter.Send<object, Core.Utility.Messages.Message>(sender, "message", new Core.Utility.Messages.Message
            {
                Type = MessageType.EventTrace,
                Properties = properties,
                Text = environmentLabel + eventName
            });
        }
        private static string GetDsn()
        {
            if (GlobalValues.App != default(AppType))
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "https://YOUR_SENTRY_KEY_CONCRETE_IOS@o0.ingest.sentry.io/0";
                }
                else
                {
                    return "https://YOUR_SENTRY_KEY_CONCRETE_ANDROID@o0.ingest.sentry.io/0";
                }
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "https://YOUR_SENTRY_KEY_DEFAULT_IOS@o0.ingest.sentry.io/0";
                }
                else
                {
                    return "https://YOUR_SENTRY_KEY_DEFAULT_ANDROID@o0.ingest.sentry.io/0";
                }
            }
        }

        private static string GetEnvironment()
        {
            string environment;
#if UNITTEST || UNITTESTSERVER
            environment = "TEST";
#else
            switch (AppProperties.Instance().Environment)
            {
                case "Production":
                    environment = "PROD";
                    break;
                case "T":
                    environment = "TEST";
                    break;
                case "D":
                    environment = "DEV";
                    break;
                case "Local":
                    environment = "Local";
                    break;
                case "Dynamic":
                    environment = "DY";
                    break;
                default:
                    environment = "TEST";
                    break;
            }
#endif
            return environment;
        }
    }
}
