/*
 * Navigation for the login scene, which also carries the data store that the presenter reads as
 * its interactor. After sign-in it chooses the root page from transfer projects, the account and
 * the stored sensor type. It can also push the company registration page onto the scene's
 * navigation stack or close a modal.
 */
using Core.Authentication.Model;
using System.Linq;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Core.DAL.SmartRock;
using Xamarin.Forms;
using SharedCode.UI.Scene.RegisterAccount;
using Core.UI.Scene.RegisterAccount;

namespace SharedCode.UI.Scene.LoginAccount
{
    public class LoginAccountRouter : LoginAccountRoutingLogic, LoginAccountDataPassing
    {
        protected DALServiceManager DalServiceManager { get; private set; } = DALServiceManager.UISingleton();

        public ContentPage ScenePage { get; set; }

        public LoginAccountDataStore DataStore { get; set; }

        /// <summary>
        /// Login is marked hidden first, so later screens see it as dismissed whichever page is
        /// chosen.
        /// </summary>
        public void RouteToNextPage()
        {
            AppProperties.Instance().IsLoginShow = false;

            var account = Account.Current;
            var projects = DalServiceManager.GetTransferProjectsResult();
            // An Extended account without transfer projects is marked as transferred, which rules
            // out the Migration branch below.
            if (!projects.Any() && account.AccountType == AccountType.Extended)
            {
                AppProperties.Instance().IsLoginTransferred = true;
            }

            // Migration is shown only to an account that is not yet transferred, not anonymous, an
            // admin owner of its companies, and has transfer projects.
            if (!AppProperties.Instance().IsLoginTransferred && account != null && !account.IsAnonymous && account.AreCompaniesAdminOwner && projects.Any())
            {
                AppProperties.Instance().IsLoginShow = false;
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Migration");
            }
            else if ((SensorType)AppProperties.Instance().SensorType == SensorType.Invalid)
            {
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("SelectSensorTypePage");
            }
            else
            {
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
            }
        }

        /// <summary>
        /// Builds a registration page with a new router and interactor and pushes it on ScenePage,
        /// which must already be set.
        /// </summary>
        public void RouteToCreateNewCompany()
        {
            var registerAccountPage = new RegisterAccountPage(new Core.UI.Scene.RegisterAccount.RegisterAccountRouter()
            {
                DataStore = new Core.UI.Scene.RegisterAccount.RegisterAccountInteractor()
            });
            ScenePage.Navigation.PushAsync(registerAccountPage, true);
        }

        public void RouteBack()
        {
            ScenePage.Navigation.PopModalAsync();
        }
    }
}
