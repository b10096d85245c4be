/*
 * Filter screen routing: back, or to the definitions page, given its data store.
 */
using SharedCode.UI.Models;
using SmartRock.Scene.ListSRMIxesDefinitions;

namespace Core.UI.Scene.ListSRMixesFilter
{
    public interface ListSRMixesFilterRoutingLogic : IRouter
    {
        void RouteToDefinitionsPage(ListSRMixesDefinitonsDataStore dataStore);
    }
}
