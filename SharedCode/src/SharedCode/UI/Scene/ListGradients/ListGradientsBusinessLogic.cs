/*
 * Declares the gradient list logic: item clicks with a selected flag that defaults to false,
 * asynchronous deletion, editing, and a per-gradient more menu, plus the router and presenter it
 * holds.
 */
using SharedCode.UI.Models;
using Core.DAL.DBModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.Utility.Custom;
using SharedCode.UI.Scene.NewGradient;
using SharedCode.UI.Scene.DisplayGradientGraph;

namespace SharedCode.UI.Scene.ListGradients
{
    public interface ListGradientsBusinessLogic : IListInteractor
    {
        ListGradientsRoutingLogic Router { get; set; }
        ListGradientsDisplayLogic Presenter { get; set; }
        void ClickOnItem(DisplayedGradient gradient, bool isSelected = false);
        Task DeleteAsync(DisplayedGradient gradient);
        /// <summary>
        /// The parameter defaults to null, so Edit() can be called without a gradient.
        /// </summary>
        void Edit(DisplayedGradient gradient = null);
        void ClickOnMore(DisplayedGradient gradient);
    }
}
