/*
 * Stores the producer mixes list scene's router and presenter as settable properties.
 */
namespace SharedCode.UI.Scene.ListProducerMixes
{
    public interface ListProducerMixesDataStore
    {
        ListProducerMixesRouter Router { get; set; }
        ListProducerMixesPresenter Presenter { get; set; }
    }
}
