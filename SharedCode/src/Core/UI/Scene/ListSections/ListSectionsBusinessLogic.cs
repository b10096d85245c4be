/*
 * Interactor contract for a section list: list lifecycle plus section actions (open, edit with an
 * optional section that defaults to null, asynchronous delete, more menu). It also marks items
 * read and offers the IsDemoOrReadyOnly check, which returns a bool.
 */
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.UI.Scene.NewSection;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSensors;

namespace Core.UI.Scene.ListSections
{
    public interface ListSectionsBusinessLogic : IListInteractor
	{
		ListSectionsRoutingLogic Router { get; set; }
		ListSectionsDisplayLogic Presenter { get; set; }
        void ClickOnItem(Section dBEntity);
        Task DeleteAsync(Section SectionAllItems);
        void Edit(Section dBEntity = null);
        void ClickOnMore(Section section);
        void MarkRead();
        bool IsDemoOrReadyOnly();
	}
}
