/*
 * Exposes the project form's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.NewProject
{
	public interface NewProjectDataPassing
	{
        NewProjectDataStore DataStore { get; set; }

    }
}
