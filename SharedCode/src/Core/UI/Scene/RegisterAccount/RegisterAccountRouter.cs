/*
 * Moves between the sign-up pages through the navigation of ScenePage, the page this router
 * serves. It hands DataStore on to the confirmation page's router, so both pages share one data
 * store.
 */
using System.Linq;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;
using RegisterAccountPage2 = SharedCode.UI.Scene.RegisterAccount.RegisterAccountPage2;

namespace Core.UI.Scene.RegisterAccount
{
    /// <summary>
    /// Navigation of the sign-up pages.
    /// </summary>
    public class RegisterAccountRouter : RegisterAccountRoutingLogic, RegisterAccountDataPassing
    {
        public RegisterAccountDataStore DataStore { get; set; }
        public ContentPage ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage?.Navigation.PopAsync();
        }

        public void RouteToTermAndConditionWeb()
        {
            ServiceLocator.GetService<INavigationService>().NavigateModalAsync("WebLink", GTConstant.TermAndConditionWebLink);
        }

        /// <summary>
        /// Shows the confirmation page; the sign-up form is taken off the stack, so Done returns
        /// to where the sign-up started.
        /// </summary>
        public void RouteToVerifyEmail(string email)
        {
            // Saved in the data store so the confirmation page's presenter, built from it, can
            // show and re-send to this address.
            if (DataStore != null)
            {
                DataStore.VerifyEmail = email;
            }
            var formPage = ScenePage;
            var page = new RegisterAccountPage2(new RegisterAccountRouter
            {
                DataStore = DataStore
            });
            // The form page is removed after the push, so going back or pressing Done on the
            // confirmation page skips it.
            formPage.Navigation.PushAsync(page, true);
            if (formPage.Navigation.NavigationStack.Contains(formPage))
            {
                formPage.Navigation.RemovePage(formPage);
            }
        }

        public void RouteBackFromVerifyEmail()
        {
            // On the confirmation page's router, this pops the confirmation page itself.
            ScenePage?.Navigation.PopAsync();
        }
    }
}
