/*
 * Declares the single route from the threshold list to the new threshold scene.
 */
using SharedCode.UI.Models;
using Core.UI.Scene.NewThreshold;

namespace SharedCode.UI.Scene.ListThresholds
{ 
    public interface ListThresholdsRoutingLogic : IRouter
    {
        void RouteToNewThreshold(NewThresholdDataStore nextDataStore);
    }
}
