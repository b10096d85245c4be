/*
 * Declares routes from the new gradient scene to project selection, the threshold list and the
 * gradient graph page, each with a store. It also declares a route to the sensor list page, which
 * takes no argument.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;
using Xamarin.Forms;
using Core.UI.Scene.ListProjects;
using SharedCode.UI.Scene.EditProfile;

namespace SharedCode.UI.Scene.NewGradient
{
    public interface NewGradientRoutingLogic : IRouter 
    {
        void RouteToProjectsForSelection(ListProjectsDataStore nextDataStore);
        void RouteToThresholdList(ListThresholdsDataStore nextDataStore);
        void RouteToGradientGraphPage(DisplayGradientGraph.DisplayGradientGraphDataStore displayGradientGraphDataStore);
        void RouteToSensorListPage();
    }
}
