/*
 * Interactor contract for the unified mix list: list lifecycle, selecting a UnifiedMixListHelper
 * entry, deleting a ConcreteMix asynchronously, and search.
 */
using System.Threading.Tasks;
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListProducerMixes;

namespace Core.UI.Scene.ListUnifiedMixes
{
    public interface ListUnifiedMixesBusinessLogic : IListInteractor
    {
        ListUnifiedMixesRouter Router { get; set; }
        ListUnifiedMixesPresenter Presenter { get; set; }

        void OnItemSelected(UnifiedMixListHelper selectedHelper);

        Task DeleteAsync(ConcreteMix ConcreteMixAllItems);

        void Search();
    }
}
