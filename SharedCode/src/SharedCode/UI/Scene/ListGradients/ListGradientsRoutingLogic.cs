/*
 * Declares the gradient list's routes: to the gradient editor with its data store, and to the
 * gradient graph page with that page's store.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.NewGradient;
using SharedCode.UI.Scene.DisplayGradientGraph;

namespace SharedCode.UI.Scene.ListGradients
{
    public interface ListGradientsRoutingLogic : IRouter
    {
        void RouteToGradient(NewGradientDataStore nextDataStore);
        void RouteToGradientGraphPage(DisplayGradientGraphDataStore displayGradientGraphDataStore);
    }
}
