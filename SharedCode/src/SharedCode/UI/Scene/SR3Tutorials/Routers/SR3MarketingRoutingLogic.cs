/*
 * Declares the SR3 marketing routes: to the next page with a QR scanning store, and to the
 * marketing page with no argument.
 */
using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ScanQRCode;

namespace SharedCode.UI.Scene.SR3Tutorials.Routers
{ 
    public interface SR3MarketingRoutingLogic : IRouter
    {
        void RouteToNextPage(ScanQRCodeDataStore nextDataStore);
        void RouteToMarketingPage();
    }
}
