/*
 * Builds server, share and blob-storage addresses and app-specific names from the current
 * AppProperties.Environment and GlobalValues.App. GetServerURL is the root the other builders
 * call. It decides the host for share links and, through IsThisMachine, whether blob storage
 * points at the storage emulator on that host or at the cloud account. Settings are re-read on
 * every call, so a change of environment shows up in the next result.
 */
using System;
using System.Collections.Generic;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.Utility.Properties
{
    public static class PropertyGenerator
    {
        private const string SmartRock = "smartrock";
        private const string SmartConcrete = "smartconcrete";
        private const string EvraVel = "evravel";

        public static string GetServerURL()
        {
            switch (AppProperties.Instance().Environment)
            {
                case "Production":
                    return "https://cloud.example/";
                case "T":
                    return "https://test-cloud.example/";
                case "D":
                    return "https://dev-cloud.example/";
                case "Dynamic":
                    return AppProperties.Instance().DynamicApiBaseUrl;
                case "Local":
                    return "http://" + AppProperties.Instance().LocalApiBaseUrl + ":8000/";
                default:
                    return "https://cloud.example/";
            }
        }

        /// <summary>
        /// True when the environment setting points the app at this machine (Local or Dynamic).
        /// </summary>
        public static bool IsThisMachine()
        {
            return AppProperties.Instance().Environment == "Local" || AppProperties.Instance().Environment == "Dynamic";
        }

        /// <summary>
        /// Returns the whole base URL from GetServerURL, not a separate port number.
        /// </summary>
        public static string GetServerPort()
        {
            return GetServerURL();
        }

        /// <summary>
        /// Any app type that no earlier case matches gets the same name as the last listed case.
        /// </summary>
        public static string GetAppName()
        {
            switch (GlobalValues.App)
            {
                case AppType.SmartConcrete:
                    return SmartConcrete;
                case AppType.EvraVel:
                    return EvraVel;
                case AppType.SmartRock:
                default:
                    return SmartRock;
            }
        }

        /// <summary>
        /// Two cases merge filter sets into a new List, with entries in the order of the AddRange
        /// calls; the other cases return a GTConstant member directly.
        /// </summary>
        public static List<string> GetAppBLENameFilter()
        {
            switch (GlobalValues.App)
            {
                case AppType.SmartConcrete:
                    List<string> list = new List<string>();
                    list.AddRange(GTConstant.SmartConcreteFilters);
                    list.AddRange(GTConstant.BoosterDeviceFilters);
                    return list;
                case AppType.EvraVel:
                    return GTConstant.EvraVelFilters;
                case AppType.SmartRock:
                    List<string> list2 = new List<string>();
                    list2.AddRange(GTConstant.SmartRockFilters);
                    list2.AddRange(GTConstant.SmartConcreteFilters);
                    list2.AddRange(GTConstant.BoosterDeviceFilters);
                    return list2;

                default:
                    return GTConstant.SmartRockFilters;
            }
        }

        /// <summary>
        /// The result is the server base, then backend/api/{app
        /// name}/v2/share/{projectUUID}/?device_uuid= and the device UUID from the registered
        /// IDeviceInformation service.
        /// </summary>
        public static string GetShareURL(string projectUUID)
        {
            return GetServerURL() + "backend/api/" + GetAppName() + "/v2/share/" + projectUUID + "/?device_uuid=" + ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
        }

        /// <summary>
        /// Same shape as GetShareURL, with share_mix in place of share.
        /// </summary>
        public static string GetShareMixURL(string mixUUID)
        {
            return GetServerURL() + "backend/api/" + GetAppName() + "/v2/share_mix/" + mixUUID + "/?device_uuid=" + ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
        }

        /// <summary>
        /// Callers receive an empty string on iOS and null on any platform other than iOS and
        /// Android.
        /// </summary>
        public static string GetSmartRockRootDirectoryName()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return string.Empty;
                case Device.Android:
                    return "smartrock2App";
                default:
                    return null;
            }
        }

        public static string GetImagesContainerReferenceName()
        {
            return "test-images";
        }

        public static string GetBackupFileContainerReferenceName()
        {
            return "backup-xamarin";
        }

        public static string GetAzureImageURI(string imageKey)
        {
            // The format yields prefix + container + "/" + key, e.g. key a.jpg gives the prefix
            // followed by test-images/a.jpg. Local and Dynamic use the storage emulator's port
            // 10000 and devstoreaccount1 path on the server's host; new Uri throws if the server
            // URL is not absolute.
            return string.Format("{0}{1}/{2}", IsThisMachine() ? "http://" + new Uri(GetServerURL()).Host + ":10000/devstoreaccount1/" : "https://<account-name>.blob.core.windows.net/", GetImagesContainerReferenceName(), imageKey);
        }

        /// <summary>
        /// Local and Dynamic use the storage emulator's development account on the server's host.
        /// </summary>
        public static string GetAzureAcountURI()
        {
            // Returns a storage connection string rather than a URI, and the emulator form names
            // only the proxy host, taken from the server URL.
            if (IsThisMachine())
                return "UseDevelopmentStorage=true;DevelopmentStorageProxyUri=http://" + new Uri(GetServerURL()).Host;
            return "DefaultEndpointsProtocol=https;AccountName=<account-name>;AccountKey=<account-key>";
        }
    }
}
