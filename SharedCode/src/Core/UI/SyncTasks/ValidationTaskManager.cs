/*
 * Asks the server whether a project or a mix has been synced by calling its share URL with an
 * is_valid flag and reading the plain-text reply. Both methods follow the same flow through
 * TaskManager.StartNetworkBackgroundTask, passing the localized "all_validation" string.
 */
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Exceptions;
using Core.Utility.Properties;
using Core.Utility.Services;
using System.Threading.Tasks;

namespace Core.UI.SyncTasks
{
    public static class ValidationTaskManager
    {
        public static async Task<bool> ISProjectSynced(string projectUUID)
        {
            // The flag is appended with "&", so the share URL must already carry a query string.
            string URL = PropertyGenerator.GetShareURL(projectUUID) + "&is_valid";
            object result = await TaskManager.StartNetworkBackgroundTask(async token => await HttpServiceManager.GetStringAsync(URL, null, token.Value), StringService.GetLocalizedString("all_validation"));
            // Errors come back as IException objects rather than being thrown; only a
            // NetworkException shows a short error dialog, and any other error returns false
            // silently.
            if (result is IException)
            {
                if (result is NetworkException)
                {
                    Dialog.ShowErrorShort(StringService.GetLocalizedString("all_sync_failed"));
                }
                return false;
            }
            else if (result is string && result.Equals("1"))
            {
                // Only the exact reply "1" counts as synced; any other reply, such as "0" or
                // "1\n", returns false.
                return true;
            }
            else
            {
                return false;
            }
        }

        public static async Task<bool> ISMixSynced(string mixUUID)
        {
            // Same flow as ISProjectSynced, built on the mix share URL instead.
            string URL = PropertyGenerator.GetShareMixURL(mixUUID) + "&is_valid";
            object result = await TaskManager.StartNetworkBackgroundTask(async token => await HttpServiceManager.GetStringAsync(URL, null, token.Value), StringService.GetLocalizedString("all_validation"));
            if (result is IException)
            {
                if (result is NetworkException)
                {
                    Dialog.ShowErrorShort(StringService.GetLocalizedString("all_sync_failed"));
                }
                return false;
            }
            else if (result is string && result.Equals("1"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
