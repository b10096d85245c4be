/*
 * Handles navigation out of the marketing tutorial scene through the page in ScenePage, which must
 * be set before any route is called. Back pops that page. Forward pushes the QR scan page, built
 * with the supplied data store, and removes the tutorial page. A third route opens a web page
 * modally.
 */
using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ScanQRCode;
using Xamarin.Forms;
using Core.Utility;
using Core.Utility.Services;
namespace SharedCode.UI.Scene.SR3Tutorials.Routers
{
    // This class is responsible for routing back with segue or passing data to the next scene
    // See https://clean-swift.com/clean-swift-ios-architecture/ for more detail
    public class SR3MarketingRouter : SR3MarketingRoutingLogic, IRouter, SR3MarketingDataPassing
    {
        public SR3MarketingRouter()
        {
          
        }

        public Page ScenePage { get; set; }
        public TutorialsDataStore DataStore { get; set; }

        #region Route Back
        public void RouteBack()
        {
            this.ScenePage.Navigation.PopAsync();
        }
        #endregion



        public void RouteToNextPage(ScanQRCodeDataStore nextDataStore)
        {
            var destinationPage = new ScanQRCodePage(new ScanQRCodeRouter() {DataStore=nextDataStore});
            this.ScenePage.Navigation.PushAsync(destinationPage);

            // Count - 2 picks the entry just below the top, which is expected to be this scene's
            // page once the scan page is on top; removing it keeps the tutorial out of the back
            // history.
            Page pageToRemove = this.ScenePage.Navigation.NavigationStack[this.ScenePage.Navigation.NavigationStack.Count - 2];
            this.ScenePage.Navigation.RemovePage(pageToRemove);

            
        }


        public void RouteToMarketingPage()
        {
            var navigationService = Core.Utility.ServiceLocator.GetService<INavigationService>();
            // The page is opened through the shared navigation service's "WebLink" route, not
            // through ScenePage.
            navigationService.NavigateModalAsync("WebLink", "https://www.quote-request.example/request-quote/");
        }




    }
}
