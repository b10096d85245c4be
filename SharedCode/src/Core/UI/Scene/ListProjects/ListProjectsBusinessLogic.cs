/*
 * Interactor contract for the project list screen. It inherits the list lifecycle from
 * IListInteractor and adds per-project open, edit, delete and more-menu actions. It also has
 * paired watch and unwatch calls for account changes and for filter form updates, and a search
 * whose clientProjects flag defaults to false. The rest covers marking read, creating a company,
 * switching tabs by index and an awaitable client-project refresh.
 */
using Core.DAL.DBModel;
using Core.UI.Scene.ListSections;
using SharedCode.UI.Models;
using System.Threading.Tasks;
using Core.UI.Scene.NewProject;
using Core.Utility.Custom;


namespace Core.UI.Scene.ListProjects
{
    public interface ListProjectsBusinessLogic : IListInteractor
    {
        ListProjectsRoutingLogic Router { get; set; }
        ListProjectsDisplayLogic Presenter { get; set; }
        void ClickOnItem(Project dBEntity);
        Task DeleteAsync(Project ProjectAllItems);
        void Edit(Project dBEntity);
        void ClickOnMore(Project project);
        void UnWatchAccountChanged();
        void WatchAccountChanged();
        void Search(bool clientProjects = false);
        void UnWatchFilterFormUpdate();
        void WatchFilterFormUpdate();
        void MarkRead();
        void CreateNewCompany();
        void UpdateActiveTab(int index);
        Task RefreshClientsProjects();
    }
}
