/*
 * Gives access to the producer mixes list scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ListProducerMixes
{
    public interface ListProducerMixesDataPassing
    {
        ListProducerMixesDataStore DataStore { get; set; }

    }
}
