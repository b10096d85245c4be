/*
 * Mix list routing: back, or to the producer mixes page, given its data passing object.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListProducerMixes;

namespace Core.UI.Scene.ListSRMixes
{
    public interface ListSRMixesRoutingLogic : IRouter
    {
        void RouteToProducerMixesPage(ListProducerMixesDataPassing dataPassing);
	}
}
