/*
 * Declares what the gradient graph scene's logic object must offer: a presenter and router it
 * holds, asynchronous graph loading, the lower and upper axis bounds (only the upper one takes a
 * threshold), and a more-menu action.
 */
using System.Threading.Tasks;
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using Xamarin.Forms;
namespace SharedCode.UI.Scene.DisplayGradientGraph
{ 
    public interface DisplayGradientGraphBusinessLogic : IListInteractor
    {
        DisplayGradientGraphDisplayLogic Presenter { get; set; }
        DisplayGradientGraphRoutingLogic Router { get; set; }
        void ClickOnMore();
        double GetAxisMinimum();
        Task LoadGraphs();
        double GetAxisMaximum(ParameterThreshold threshold);
    }
}
