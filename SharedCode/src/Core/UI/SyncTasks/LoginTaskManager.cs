/*
 * Wraps cloud login and password recovery in the shared network background task runner and turns
 * its exception results into null returns. Login is the one exception: it rethrows bad-request and
 * invalid-token errors.
 */
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Exceptions;
using Core.Utility.Services;
using System.Net.Http;
using System.Threading.Tasks;

namespace Core.UI.SyncTasks
{
    public static class LoginTaskManager
    {
        /// <summary>
        /// When byUser is false, no loading text is passed to the runner. The task yields an
        /// Account, or null for EvraVel.
        /// </summary>
        public static async Task<object> Login(Account loginInput = null, bool byUser = true)
        {
            string loadingText = byUser ? StringService.GetLocalizedString("side_bar_login") : null;

            var ret = await TaskManager.StartNetworkBackgroundTask(async token =>
            {
                ICloudAuthenticationServiceManager iAuthenticateServiceManager = ServiceLocator.GetService<ICloudAuthenticationServiceManager>();

                Account tmpAccount = Account.Current;

                switch (GlobalValues.App)
                {
                    case AppType.SmartRock:
                        // A login call is made only for an explicit input or for an account
                        // already marked logged in for this app. Otherwise Account.Current is
                        // returned unchanged, which is also what happens for any app type not
                        // listed here.
                        if (loginInput != null || tmpAccount.SmartRockLoggedIn)
                            tmpAccount = await iAuthenticateServiceManager.SmartRockLoginAsync(loginInput);
                        break;
                    case AppType.EvraVel:
                        // EvraVel has no cloud login, so it always yields null.
                        tmpAccount = null;
                        break;
                    case AppType.SmartConcrete:
                        if (loginInput != null || tmpAccount.SmartConcreteLoggedIn)
                            tmpAccount = await iAuthenticateServiceManager.SmartConcreteLoginAsync(loginInput);
                        break;
                }

                return tmpAccount;
            }, loadingText);

            // Of the runner's exception results, only BadRequestException and
            // InvalidTokenException reach the caller, as thrown exceptions; any other exception
            // result becomes null.
            if (ret != null && ret is IException)
            {
                if (ret is BadRequestException)
                    throw ret as BadRequestException;
                else if (ret is InvalidTokenException)
                    throw ret as InvalidTokenException;

                return null;
            }
            else
                return ret;
        }

        /// <summary>
        /// Returns the recovery response, or null when the runner reports an exception.
        /// </summary>
        public static async Task<HttpResponseMessage> RecoverPassword(string email)
        {
            var ret = await TaskManager.StartNetworkBackgroundTask(async token =>
            {
                return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().RecoverPassword(email);
            }, "");
            if (ret != null && ret is IException)
                return null;
            return (HttpResponseMessage)ret;
        }
    }
}
