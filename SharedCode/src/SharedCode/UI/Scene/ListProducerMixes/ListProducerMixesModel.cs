/*
 * Declares one settable flag that tells whether the producer mixes list is refreshing.
 */
namespace SharedCode.UI.Scene.ListProducerMixes
{
    public interface ListProducerMixesModel
    {
        bool IsRefreshing { get; set; }
    }
}
