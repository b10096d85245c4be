/*
 * Declares the login router: its ContentPage, plus routes to company creation and to the next
 * page.
 */
using Xamarin.Forms;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.LoginAccount
{
    public interface LoginAccountRoutingLogic : IRouter
    {
        ContentPage ScenePage { get; set; }
        void RouteToCreateNewCompany();
        void RouteToNextPage();
    }
}
