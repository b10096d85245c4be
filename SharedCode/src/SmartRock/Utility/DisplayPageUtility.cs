/*
 * Chooses the app's first page and pushes it as the navigation root. SetRootPage sends users who
 * have not accepted the terms to the walkthrough and otherwise runs GeneralPageFlow.
 * GeneralPageFlow checks, in order, the login flags, the stored sensor type and the login-transfer
 * state.
 */
using Core.Authentication.Model;
using Core.BLE;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Scene.ChangePassword;
using SharedCode.UI.Scene.LoginAccount;

namespace SmartRock.Utility
{
    public class DisplayPageUtility
    {
        public static void SetRootPage()
        {
            bool isAccepted = AppProperties.Instance().IsTermAndConditionAccepted;
           
            if (!isAccepted)
            {
                if (GlobalValues.App == AppType.CementSensor)
                {
                    // In the cement sensor app this flag makes GeneralPageFlow open the login page
                    // on its next run.
                    AppProperties.Instance().IsLoginShow = true;
                }
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("WalkthroughSwipeView");
            }
            else
            {
                GeneralPageFlow();
            }
        }

        public static void GeneralPageFlow()
        {
            // check whether user has skip login flow 
            var account = Account.Current;
            if (AppProperties.Instance().IsLoggedOut || AppProperties.Instance().IsLoginShow)
            {
                LoginAccountPage.Navigate();
            }
            else
            {
                // With SmartHub enabled and no sensor chosen yet, SmartRock is stored as the
                // sensor type, so the selection page is skipped.
                if (AppProperties.Instance().IsSmartHubEnabled && AppProperties.Instance().SensorType == (int)SensorType.Unknown)
                {
                    AppProperties.Instance().SensorType = (int)SensorType.SmartRock;
                    ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
                }
                else if (AppProperties.Instance().SensorType == (int)SensorType.Unknown)
                {
                    ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("SelectSensorTypePage");
                }
                else
                {
                    if (AppProperties.Instance().IsLoginTransferred == false)
                    {
                        // Migration is shown only for an existing, non-anonymous account with
                        // transfer granted. IsLoginShow is cleared first so that this flag alone
                        // no longer sends a later GeneralPageFlow to login. Every other case lands
                        // on Main.
                        if (account != null && !account.IsAnonymous && account.TransferGranted)
                        {
                            AppProperties.Instance().IsLoginShow = false;
                            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Migration");
                        }
                        else
                        {
                            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
                        }
                    }
                    else
                    {
                        ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
                    }
                }
            }
        }
    }
}
