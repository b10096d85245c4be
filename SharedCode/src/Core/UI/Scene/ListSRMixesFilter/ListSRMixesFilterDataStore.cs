/*
 * Filter screen state: a mutable list of filter option helpers and the current filter fields.
 */
using System.Collections.Generic;
using SmartRock.Scene.ListSRMixesFilter;
using SharedCode.UI.Scene.ListProducerMixes;

namespace Core.UI.Scene.ListSRMixesFilter
{
    public interface ListSRMixesFilterDataStore
    {
        List<FilterOptionsHelper> FilterOptions { get; set; }
        FilterFields FilterFields { get; set; }
    }
}
