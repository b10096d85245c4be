/*
 * Exposes the archived project list's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.ArchivedProjects
{
	public interface ArchivedProjectsDataPassing
    {
        ArchivedProjectsDataStore DataStore { get; set; }
	}
}
