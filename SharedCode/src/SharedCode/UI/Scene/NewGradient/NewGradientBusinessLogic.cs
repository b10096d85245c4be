/*
 * Declares the new gradient scene's logic. It holds a presenter and router. It offers an
 * asynchronous cancel, saving, routing to sensor selection, setting a threshold and loading the
 * gradient. Only CancelAsync returns a Task; the rest return nothing.
 */
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListGradients;
using SharedCode.UI.Scene.ListProducerMixes;
using SharedCode.UI.Scene.ListSensors;
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.UI.Scene.ListProjects;
using SharedCode.UI.Scene.ListThresholds;
using Xamarin.Essentials;
using SharedCode.UI.Scene.DisplayGradientGraph;

namespace SharedCode.UI.Scene.NewGradient
{ 
    public interface NewGradientBusinessLogic : IDetailInteractor 
    {
        NewGradientDisplayLogic Presenter { get; set; }
        NewGradientRoutingLogic Router { get; set; }
        Task CancelAsync();
        void Save();
        void RouteToSensorSelection();
        void SetThreshold();
        void LoadGradient();
    }
}
