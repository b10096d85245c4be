/*
 * Exposes the mix list's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.ListSRMixes
{
	public interface ListSRMixesDataPassing
	{
        ListSRMixesDataStore DataStore { get; set; }

	}
}
