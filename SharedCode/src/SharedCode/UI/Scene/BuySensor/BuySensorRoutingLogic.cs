/*
 * Buy sensor routing: back, or to the main page.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.BuySensor
{
    public interface BuySensorRoutingLogic : IRouter
    {
        void RouteToMainPage();
    }
}
