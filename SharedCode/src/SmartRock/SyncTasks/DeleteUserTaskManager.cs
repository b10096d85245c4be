/*
 * Asks the cloud authentication service on a network background task to delete the user, then
 * turns the outcome into a return value. BadRequestException and InvalidTokenException are
 * rethrown, and any other IException yields null. Anything else, including null, is returned as
 * the raw response object.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication;
using Core.Authentication.CloudAuthenticationServices;
using Core.DAL.APICloudServices;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Newtonsoft.Json;

namespace SmartRock.SyncTasks
{
    public static class DeleteUserTaskManager
    {
        public static async Task<object> DeleteUser()
        {
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().RequestUserDeletion();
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

            return result;
        }
    }
}
