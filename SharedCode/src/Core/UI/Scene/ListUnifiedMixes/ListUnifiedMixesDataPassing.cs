/*
 * Exposes the unified mix list's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.ListUnifiedMixes
{
    public interface ListUnifiedMixesDataPassing
    {
        ListUnifiedMixesDataStore DataStore { get; set; }
    }
}
