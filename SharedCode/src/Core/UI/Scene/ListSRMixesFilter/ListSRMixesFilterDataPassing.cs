/*
 * Exposes the mix filter screen's data store so it can be read or replaced.
 */
using Core.DAL.DBModel;
using Core.Utility.Custom;
using SharedCode.UI.Scene.ListProducerMixes;

namespace Core.UI.Scene.ListSRMixesFilter
{
    public interface ListSRMixesFilterDataPassing
    {
        ListSRMixesFilterDataStore DataStore { get; set; }
    }
}
