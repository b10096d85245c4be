/*
 * Archived project routing: back, or to the section list with a prepared data store.
 */
using Core.UI.Scene.ListSections;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ArchivedProjects
{
    public interface ArchivedProjectsRoutingLogic : IRouter
    {
		void RouteToListSections (ListSectionsDataStore nextDataStore);
	}
}
