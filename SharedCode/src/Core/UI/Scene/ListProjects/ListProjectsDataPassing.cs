/*
 * Exposes the project list's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.ListProjects
{
	public interface ListProjectsDataPassing
	{
        ListProjectsDataStore DataStore { get; set; }

	}
}
