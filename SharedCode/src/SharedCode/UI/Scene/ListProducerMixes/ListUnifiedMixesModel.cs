/*
 * Declares one settable refreshing flag for unified mixes, shaped like the producer mixes model.
 */
namespace SharedCode.UI.Scene.ListProducerMixes
{
    public interface ListUnifiedMixesModel
    {
        bool IsRefreshing { get; set; }
    }
}
