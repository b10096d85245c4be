/*
 * Moves away from the archived projects page. RouteBack pops it, and RouteToListSections pushes a
 * sections page built around a new router that carries the given data store. SceneView is the page
 * used for both, so it must be set before pushing.
 */
using Core.UI.Scene.ListSections;
using Xamarin.Forms;
using ArchivedProjectsPage = SharedCode.UI.Scene.ArchivedProjects.ArchivedProjectsPage;
using ListSectionsPage = SharedCode.UI.Scene.ListSections.ListSectionsPage;

namespace Core.UI.Scene.ArchivedProjects
{
    /// <summary>
    /// Navigation out of the archived projects page.
    /// </summary>
    public class ArchivedProjectsRouter : ArchivedProjectsRoutingLogic, ArchivedProjectsDataPassing
    {
        public ArchivedProjectsDataStore DataStore { get; set; }
        public ArchivedProjectsPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView?.Navigation.PopAsync();
        }

        public void RouteToListSections(ListSectionsDataStore nextDataStore)
        {
            var page = new ListSectionsPage(new ListSectionsRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
