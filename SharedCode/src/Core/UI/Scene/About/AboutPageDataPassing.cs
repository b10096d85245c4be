/*
 * Exposes the about screen's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.About
{
	public interface AboutPageDataPassing
	{
        AboutPageDataStore DataStore { get; set; }

	}
}
