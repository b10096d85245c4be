/*
 * Interactor contract for buying a sensor: holds its router and presenter, with cancel and a route
 * to the main page.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.BuySensor
{
    public interface BuySensorBusinessLogic : IDetailInteractor
    {
        BuySensorRoutingLogic Router { get; set; }
        BuySensorDisplayLogic Presenter { get; set; }

        void Cancel();

        void RouteToMainPage();
    }
}
