/*
 * Handles start-up network chores: pushing device information to the cloud service, deciding
 * whether the device counts as a supported hub, and prompting for an update when the server
 * reports a newer app version. Each network call runs through
 * TaskManager.StartNetworkBackgroundTask with a service resolved from ServiceLocator.
 * CheckAppVersion calls IsSmartHubSupported to skip the update prompt on hub devices. It also
 * keeps a static flag so that only the first call in a process does the check, unless the server
 * marks the update as forced.
 */
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.UI.SyncTasks
{
    public static class SyncDeviceInfoTaskManager
    {
        
        /// <summary>
        /// Awaits the background task but ignores its result, so a failed sync is not reported to
        /// the caller.
        /// </summary>
        public static async Task SyncDeviceInformation()
        {
            await TaskManager.StartNetworkBackgroundTask(async token => await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().SyncDeviceInformationAsync());
        }

        public static bool IsSmartHubSupported()
        {
            // Both conditions must hold: the app is SmartRock or SmartConcrete running on Android,
            // and the device model equals an entry in GTConstant.HubSupportedModel ignoring case,
            // so a model "abc" matches a listed "ABC".
            if ((GlobalValues.App == AppType.SmartRock || GlobalValues.App == AppType.SmartConcrete) && Device.RuntimePlatform.Equals("Android"))
            {
                if (GTConstant.HubSupportedModel.Any(s => DeviceManager.GetModel().Equals(s, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool VersionChecked = false;

        public static async Task CheckAppVersion()
        {
            if (VersionChecked)
            {
                return;
            }
            // The flag is set before any await, so a second call made while the first is still
            // waiting returns at once; it also stays set when the hub check or a failed fetch ends
            // the method early, so the check is not retried in this process.
            VersionChecked = true;

            if (IsSmartHubSupported())
            {
                return;
            }
            // The cast yields null for any result that is not AppDetails, such as an error object
            // handed back by the task manager, and the null check below then ends the method.
            AppDetails ad = await TaskManager.StartNetworkBackgroundTask(async token => await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().PlatformApiService.RequestLatestAppVersion((int)GlobalValues.App, default(CancellationToken))) as AppDetails;
            
            if (ad == null)
            {
                return;
            }
            if (ad.ForceUpdate)
            {
                // A forced update clears the flag, so the next call checks and prompts again.
                VersionChecked = false;
            }
                Version apiVersion = new Version(ad.AppVersion);
                Version currentVersion = new Version(ServiceLocator.GetService<IAppInfo>().AppVersion);
                // System.Version compares component by component: a server version "2.1.0" against
                // an installed "2.0.5" gives 1 and shows the prompt, while an equal or older
                // server version gives 0 or -1 and nothing happens.
                int versionComp = apiVersion.CompareTo(currentVersion);

            string uri = "";

            if (versionComp > 0)
            {
                Logger.Debug("Api App Version is greater");
                // Sent on the "message" channel with code 35 and the same localized string as
                // title and body; a forced update uses the ACTION type, otherwise CONFIRM.
                MessagingCenter.Send<object, Message>(versionComp, "message", new Message()
                {
                    Title = StringService.GetLocalizedString("all_appversion_greatermessage"),
                    Text = StringService.GetLocalizedString("all_appversion_greatermessage"),
                    Code = 35,
                    Type = ad.ForceUpdate ? MessageType.ACTION : MessageType.CONFIRM,
                    ConfirmAction = (arg) =>
                    {
                        // Runs only when the user confirms; picks the App Store or Google Play
                        // listing for the current app by runtime platform, then opens it through
                        // Device.OpenUri.
                        switch (GlobalValues.App)
                        {
                            case AppType.SmartRock:
                                uri = Device.RuntimePlatform == "iOS" ? "https://itunes.apple.com/ca/app/idSMARTROCK_APP_STORE_ID?mt=8" : "https://play.google.com/store/apps/details?id=SMARTROCK_PLAY_STORE_ID";
                                break;
                            case AppType.SmartConcrete:
                                uri = Device.RuntimePlatform == "iOS" ? "https://itunes.apple.com/ca/app/idSMARTCONCRETE_APP_STORE_ID?mt=8" : "https://play.google.com/store/apps/details?id=SMARTCONCRETE_PLAY_STORE_ID";
                                break;
                            case AppType.EvraVel:
                                uri = Device.RuntimePlatform == "iOS" ? "https://itunes.apple.com/ca/app/idEVRAVEL_APP_STORE_ID?mt=8" : "https://play.google.com/store/apps/details?id=EVRAVEL_PLAY_STORE_ID";
                                break;
                            default:
                                break;
                        }
                        Device.OpenUri(new Uri(uri));
                    }
                });
            }
        }
    }
}
