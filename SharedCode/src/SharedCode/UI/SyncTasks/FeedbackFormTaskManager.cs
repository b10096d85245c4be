/*
 * Sends a feedback form request through the cloud authentication service, inside the shared
 * network background task runner. The runner's result is then sorted by type. A bad-request or
 * invalid-token exception is thrown to the caller, any other IException becomes null, and anything
 * else is returned as it is.
 */
using System;
using System.Threading.Tasks;
using Core.Authentication;
using Core.Authentication.CloudAuthenticationServices;
using Core.Utility;

namespace SharedCode.UI.SyncTasks
{
    public class FeedbackFormTaskManager
    {

        public static async Task<object> FeedbackForm(Core.Authentication.Model.FeedbackFormRequest formRequest)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().RequestFeedbackForm(formRequest);
                });
            // The runner hands failures back as its return value, so this type test decides
            // between throwing and returning.
            if (result != null && result is Core.Utility.Exceptions.IException)
            {
                if (result is Core.Utility.Exceptions.BadRequestException)
                {
                    throw result as Core.Utility.Exceptions.BadRequestException;
                }
                else if (result is Core.Utility.Exceptions.InvalidTokenException)
                {
                    throw result as Core.Utility.Exceptions.InvalidTokenException;
                }
                else
                {
                    return null;
                }
            }
            return result;
            
        }

    }
}
