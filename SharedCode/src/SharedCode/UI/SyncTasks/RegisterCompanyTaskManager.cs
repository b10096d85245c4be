/*
 * Registers a company, or resends its invite, through the cloud authentication service, running
 * each call as a network background task via TaskManager. Each method resolves
 * ICloudAuthenticationServiceManager from ServiceLocator inside the task. It then sorts the
 * outcome: BadRequestException and InvalidTokenException results are thrown, other IException
 * results become null, and anything else is returned as is.
 */
using Core.Authentication.CloudAuthenticationServices;
using Core.Utility;
using System;
using Core.Utility.Exceptions;
using System.Threading.Tasks;
using Core.Authentication.Model;

namespace SharedCode.UI.SyncTasks
{
    public static class RegisterCompanyTaskManager
    {
        public static async Task<object> RegisterCompany(RegisterCompany company)
        {
            var registeredCompany = await TaskManager.StartNetworkBackgroundTask(async token => {

                return await
               ServiceLocator.GetService<ICloudAuthenticationServiceManager>().RegisterCompany(company);
            }, "", 15) as object;

            // A failure arrives here as a returned value rather than a thrown exception, so it has
            // to be checked by type.
            if (registeredCompany != null && registeredCompany is IException)
            {
                if (registeredCompany is BadRequestException)
                {
                    throw registeredCompany as BadRequestException;
                }
                if (registeredCompany is InvalidTokenException)
                    throw registeredCompany as InvalidTokenException;

                // Any other IException is turned into null, so callers cannot tell it apart from
                // an empty service reply.
                return null;
            }
            return registeredCompany;
        }
        /// <summary>
        /// Uses the same call wrapping and error sorting as RegisterCompany, against the
        /// invite-resend endpoint.
        /// </summary>
        public static async Task<object> ResendInvite(RegisterCompany company)
        {
            var registeredCompany = await TaskManager.StartNetworkBackgroundTask(async token => {
                return await
               ServiceLocator.GetService<ICloudAuthenticationServiceManager>().ResendInviteRegisterCompany(company);
            }, "", 15) as object;

            if (registeredCompany != null && registeredCompany is IException)
            {
                if (registeredCompany is BadRequestException)
                {
                    throw registeredCompany as BadRequestException;
                }
                if (registeredCompany is InvalidTokenException)
                    throw registeredCompany as InvalidTokenException;

                return null;
            }
            return registeredCompany;
        }
    }
}
