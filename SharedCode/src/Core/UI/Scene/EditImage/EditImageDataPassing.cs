/*
 * Exposes the image editor's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.EditImage
{
	public interface EditImageDataPassing
	{
        EditImageDataStore DataStore { get; set; }

	}
}
