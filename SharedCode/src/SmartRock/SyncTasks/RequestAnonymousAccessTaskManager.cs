/*
 * Sends an anonymous project-access request on a network background task and returns the service's
 * reply as a string.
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
using Xamarin.Forms;

namespace SmartRock.SyncTasks
{
    public class RequestAnonymousAccessTaskManager
    {
        public static async Task<string> RequestAnonymousProjectAccess(AnonymousProjectAccess projectAccess)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().RequestAnonymousAccessProject(projectAccess);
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
                else
                {
                    return null;
                }
            }


            // BadRequestException and InvalidTokenException were rethrown and other IException
            // values returned null above. The remaining result must be a string or null, or this
            // cast throws InvalidCastException.
            return (string)result;
        }
    }
}
