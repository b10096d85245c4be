/*
 * Declares the SC mixes list logic: its router and presenter, and a click on a concrete mix whose
 * selected flag defaults to false.
 */
using SharedCode.UI.Models;
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.ListSCMixes
{
    public interface ListSCMixesBusinessLogic : IListInteractor
    {
        ListSCMixesRoutingLogic Router { get; set; }
        ListSCMixesDisplayLogic Presenter { get; set; }
        void ClickOnItem(ConcreteMix dBEntity, bool isSelected = false);
    }
}
