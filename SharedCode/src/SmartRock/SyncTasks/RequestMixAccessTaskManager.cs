/*
 * Sends a producer mix-access request on a background task and reduces the service's reply to a
 * bool for the caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SmartRock.SyncTasks
{
    public class RequestMixAccessTaskManager
    {
        /// <summary>
        /// Sends a mix-access request. Bad-request and invalid-token errors are rethrown; any other
        /// IException or a null result returns false.
        /// </summary>
        public static async Task<bool> RequestMixAccess(string body)
        {
            var result = await TaskManager.StartBackgroundTask(
                async (token) =>
                {
                    // The service's reply is passed back unchanged, and the checks below decide
                    // what counts as success.
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().SendProducerMixRequest(body);
                });

            if (result != null && result is IException)
            {
                if (result is BadRequestException)
                {
                    throw result as BadRequestException;
                }
                else if (result is InvalidTokenException)
                {
                    throw result as InvalidTokenException;
                }
            }

            // This is a pattern match, not a cast. Only a boxed true gives true, and a string, a
            // false or any other non-bool reply gives false rather than throwing.
            return result is true;
        }
    }
}
