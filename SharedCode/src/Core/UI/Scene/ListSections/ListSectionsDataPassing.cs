/*
 * Exposes the section list's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.ListSections
{
	public interface ListSectionsDataPassing
	{
        ListSectionsDataStore DataStore { get; set; }

	}
}
