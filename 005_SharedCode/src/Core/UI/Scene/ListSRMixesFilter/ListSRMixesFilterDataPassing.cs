using Core.DAL.DBModel;
using Core.Utility.Custom;
using Core.UI.Scene.ListProducerMixes;
using SharedCode.UI.Scene.ListProducerMixes;

namespace Core.UI.Scene.ListSRMixesFilter
{
    /// <summary>
    /// Exposes the filter store to routers.
    /// </summary>
    public interface ListSRMixesFilterDataPassing
    {
        ListSRMixesFilterDataStore DataStore { get; set; }
    }
}
