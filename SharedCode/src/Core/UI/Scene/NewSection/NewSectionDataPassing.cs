/*
 * Exposes the section form's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.NewSection
{
	public interface NewSectionDataPassing
	{
        NewSectionDataStore DataStore { get; set; }

    }
}
