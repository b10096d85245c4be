/*
 * Interactor contract for the archived project list. It inherits the list lifecycle from
 * IListInteractor and adds actions on a single Project: open, edit, asynchronous delete and a more
 * menu. It also adds search and a paired start and stop of watching the filter form.
 */
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.UI.Scene.ListSections;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCore.UI.Scene.ArchivedProjects;
using SharedCode.UI.Scene.ArchivedProjects;

namespace Core.UI.Scene.ArchivedProjects
{
    public interface ArchivedProjectsBusinessLogic : IListInteractor
    {
        ArchivedProjectsRoutingLogic Router { get; set; }
        ArchivedProjectsDisplayLogic Presenter { get; set; }
		void ClickOnItem(Project dBEntity);
        Task DeleteAsync(Project project);
        void Edit(Project dBEntity);
        void ClickOnMore(Project project);
        void Search();
        void UnWatchFilterFormUpdate();
        void WatchFilterFormUpdate();
	}
}
