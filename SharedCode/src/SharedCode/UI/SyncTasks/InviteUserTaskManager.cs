/*
 * Wraps two cloud authentication calls in TaskManager's network background task and turns
 * IException responses into either rethrown exceptions or a null result.
 */
using System;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.UI;
using System.Threading.Tasks;

namespace SharedCode.UI.SyncTasks
{
    public static class InviteUserTaskManager
    {
        public static async Task<object> InviteUser(InviteUserRequest details)
        {
            var response = await (Task<object>)TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                return await (Task<object>)ServiceLocator.GetService<ICloudAuthenticationServiceManager>().RequestInviteUser(details);
            }, "", 15);

            // A response that implements IException stands for a failure. BadRequestException and
            // InvalidTokenException are rethrown to the caller, any other one becomes null, and
            // non-exception responses are returned unchanged.
            if (response != null && response is IException)
            {
                if (response is BadRequestException)
                {
                    throw response as BadRequestException;
                }
                if (response is InvalidTokenException)
                {
                    throw response as InvalidTokenException;
                }
                return null;
            }

            return response;
        }

        public static async Task<RolesListRequest> GetRolesList()
        {
            var response = await (Task<object>)TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetRoles();
            }, null, 15);

            // Unlike InviteUser, every IException here, BadRequestException included, yields null;
            // any other response is cast to RolesListRequest.
            if (response != null && response is IException)
            {
                return null;
            }

            return (RolesListRequest)response;
        }
    }
}
