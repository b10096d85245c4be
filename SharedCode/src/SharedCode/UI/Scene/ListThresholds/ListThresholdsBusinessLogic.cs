/*
 * Declares the threshold list logic: item clicks with a selected flag defaulting to false,
 * asynchronous deletion, editing, a more menu, search, and the previously selected displayed
 * threshold, alongside its router and presenter.
 */
using SharedCode.UI.Models;
using Core.DAL.DBModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.Utility.Custom;
using Core.UI.Scene.NewThreshold;

namespace SharedCode.UI.Scene.ListThresholds
{ 
    public interface ListThresholdsBusinessLogic : IListInteractor
    {
        ListThresholdsRoutingLogic Router { get; set; }
        ListThresholdsDisplayLogic Presenter { get; set; }
        void ClickOnItem(ParameterThreshold dBEntity, bool isSelected = false);
        Task DeleteAsync(ParameterThreshold Threshold);
        /// <summary>
        /// Defaults to null, so Edit() may be called with no threshold.
        /// </summary>
        void Edit(ParameterThreshold dBEntity = null);
        void ClickOnMore(ParameterThreshold Threshold);
        void Search();
        DisplayedThreshold PreviousSelectedThreshold { get; set; }
    }
}
