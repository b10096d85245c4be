/*
 * Gives access to the SC mixes list scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ListSCMixes
{
    public interface ListSCMixesDataPassing
    {
        ListSCMixesDataStore DataStore { get; set; }

    }
}
