/*
 * Declares the one route out of the gradient graph scene: to the new gradient scene, passing that
 * scene's data store.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.NewGradient;
using Xamarin.Forms;
namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    public interface DisplayGradientGraphRoutingLogic : IRouter
    {
        void RouteToNewGradient(NewGradientDataStore nextDataStore);
    }
}
