/*
 * Sends password and profile updates to the cloud authentication service on TaskManager's network
 * background task and maps failures to return values. Both methods follow one pattern.
 * NetworkException and any other IException that is not rethrown become an empty or false result,
 * while BadRequestException and InvalidTokenException are rethrown for the caller to handle.
 */
using System;
using System.Threading.Tasks;

using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;
using Core.UI;
using Core.Utility.Exceptions;

using Xamarin.Forms;

namespace SharedCode.UI.SyncTasks
{
    public class UpdateUserProfileTaskManager
    {
        public UpdateUserProfileTaskManager()
        {

        }

        public static async Task<string> UpdatePassword(ChangePasswordRequest details)
        {
            var response = await (Task<object>)TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().UpdatePassword(details);
            }, "", 15);

            // An empty string is the failure value here, whether it comes from NetworkException or
            // from any other IException not rethrown below. A successful response is cast to
            // string.
            if (response != null && response is IException)
            {
                if (response is NetworkException)
                {
                    return "";
                }
                if (response is BadRequestException)
                {
                    throw response as BadRequestException;
                }
                if (response is InvalidTokenException)
                {
                    throw response as InvalidTokenException;
                }
                return "";
            }

            return (string)response;
        }

        public static async Task<bool> SyncProfileInfo(Account details, bool isOtherUser = false)
        {
            var response = await (Task<object>)TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                bool isUpdated = false;

                var authenticationManager = ServiceLocator.GetService<ICloudAuthenticationServiceManager>();

                if (isOtherUser)
                {
                    isUpdated = await authenticationManager.UpdateCompanyUserProfile(details);
                }
                else
                {
                    isUpdated = await authenticationManager.UpdateUserProfile(details);
                }

                // The bool is boxed to object so the lambda fits the Task<object> cast applied to
                // the background task's result; the unboxing cast at the end depends on this.
                return (object)isUpdated;
            }, "", 15);

            // false covers both a refused update and a network or other unlisted failure, so
            // callers cannot tell them apart from the return value alone.
            if (response != null && response is IException)
            {
                if (response is NetworkException)
                {
                    return false;
                }
                if (response is BadRequestException)
                {
                    throw response as BadRequestException;
                }
                if (response is InvalidTokenException)
                {
                    throw response as InvalidTokenException;
                }
                return false;
            }

            return (bool)response;
        }
    }
}
