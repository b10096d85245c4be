/*
 * Wraps four user-management calls to the cloud authentication service, each run through
 * TaskManager.StartNetworkBackgroundTask, whose result may be an IException object instead of
 * data. The two list reads turn any such exception into null and cast every other result to
 * CompanyUserList. The two updates rethrow bad-request and invalid-token exceptions, return null
 * for other IException results, and pass everything else through.
 */
using System;
using System.Threading.Tasks;
using Core.Authentication;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;

namespace SharedCode.UI.SyncTasks
{
    public static class ManageUsersTaskManager
    {

        public static async Task<Core.Authentication.Model.CompanyUserList> GetUsersForCompany(bool showLoading = true)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetUserListForCompany();
                },
                showLoading ? (string)"" : null
                );
            if (result != null && result is Core.Utility.Exceptions.IException)
            {
                return null;
            }
            // A null result skips the check and casts to null. A non-null result of any other type
            // raises InvalidCastException here.
            return (CompanyUserList)result;
        }

        public static async Task<Core.Authentication.Model.CompanyUserList> GetUsersForProject(string projectuuid, bool showLoading = true)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetUserListForProject(projectuuid);
                },
                showLoading ? (string)"" : null
                );
            if (result != null && result is Core.Utility.Exceptions.IException)
            {
                return null;
            }
            return (CompanyUserList)result;
        }

        public static async Task<object> UpdateInvite(Core.Authentication.Model.UserRequest request)
        {
            // No second argument is passed, so the runner's default for it applies.
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().UpdateInvite(request);
                });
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

        public static async Task<object> UpdateProjectAccess(Core.Authentication.Model.UserRequest request)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().UpdateProjectAccess(request);
                },
                request.pendingInvite ? "" : null
                );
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
                    // Other exception results come back as null, the same value a null result from
                    // the service gives.
                    return null;
                }
            }
            return result;
        }
    }
}
