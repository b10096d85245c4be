/*
 * Registration routing: holds the scene page, opens the terms on the web, or routes to email
 * verification for an address.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.RegisterAccount
{
    public interface RegisterAccountRoutingLogic : IRouter
    {
        ContentPage ScenePage { get; set; }

        void RouteToTermAndConditionWeb();

        void RouteToVerifyEmail(string email);
    }
}
