/*
 * Interactor contract for a concrete mix list: list lifecycle, search, and actions on a
 * ConcreteMix. ClickOnItem takes an optional selected flag that defaults to false, and Edit takes
 * an optional mix that defaults to null, so both can be called with fewer arguments.
 */
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Core.UI.Scene.ListProjects;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListSRMixes
{
    public interface ListSRMixesBusinessLogic : IListInteractor
	{
		ListSRMixesRoutingLogic Router { get; set; }
		ListSRMixesDisplayLogic Presenter { get; set; }
        void ClickOnItem(ConcreteMix dBEntity, bool isSelected = false);
        Task DeleteAsync(ConcreteMix ConcreteMixAllItems);
        void Edit(ConcreteMix dBEntity = null);
        void ClickOnMore(ConcreteMix ConcreteMix);
        void Search();
	}
}
