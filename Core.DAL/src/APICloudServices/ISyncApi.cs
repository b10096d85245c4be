/*
 * Declares a Refit client for the backend's sync endpoints, where each method is one typed HTTP
 * POST whose path, headers and query come from its attributes. SmartRock, EvraVel and
 * SmartConcrete follow the same request/response pattern. SmartConcrete also has producer calls
 * that share one path and differ only in query flags, and SmartRock and SmartConcrete each have a
 * transfer call. Every method takes an optional CancellationToken, so a caller can abandon a call
 * that is in flight.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;
using Core.DAL.JsonModel;

namespace Core.DAL.APICloudServices
{
    /// <summary>
    /// These headers sit on the interface, so every method sends them. The Authorization value
    /// carries only the scheme word, with no token, and Content-Encoding declares the body as gzip.
    /// </summary>
    [Headers("Authorization: Bearer", "Content-Encoding: gzip")]
    public interface ISyncApi
    {
        /// <summary>
        /// SmartRock, EvraVel and SmartConcrete each have their own request/response pair; the
        /// request returns a sync status and the response posts the data it calls for.
        /// </summary>
        [Post("/backend/api/smartrock/v2/sync/request/")]
        System.Threading.Tasks.Task<SyncRequestResult> SendSyncSRRequest(SyncRequest data, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Response calls return the raw body as a string instead of a deserialized model.
        /// </summary>
        [Post("/backend/api/smartrock/v2/sync/response/")]
        System.Threading.Tasks.Task<string> SendSyncSRResponse(SyncResponse data, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/backend/api/evravel/v2/sync/request/")]
        System.Threading.Tasks.Task<SyncRequestResult> SendSyncBRRequest(SyncRequest data, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/backend/api/evravel/v2/sync/response/")]
        System.Threading.Tasks.Task<string> SendSyncBRResponse(SyncResponse data, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/backend/api/smartconcrete/v2/sync/request/")]
        System.Threading.Tasks.Task<SyncRequestResult> SendSyncSCRequest(SyncRequest data, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/backend/api/smartconcrete/v2/sync/response/")]
        System.Threading.Tasks.Task<string> SendSyncSCResponse(SyncResponse data, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This call sends no body and sets no query flags, unlike the three producer calls that
        /// use the same path.
        /// </summary>
        [Post("/backend/api/smartconcrete/v2/sync/producer/")]
        System.Threading.Tasks.Task<string> SendSyncAllProducersRequest(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This call uses the same path as the next two, and only its query flags, no-mix-pull and
        /// no-logo, tell it apart.
        /// </summary>
        [Post("/backend/api/smartconcrete/v2/sync/producer/?no-mix-pull&no-logo")]
        System.Threading.Tasks.Task<SyncProducerRequestResult> SendSyncProducersRequest(SyncProducerRequest data, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This call swaps the flags to no-producer-pull and no-logo.
        /// </summary>
        [Post("/backend/api/smartconcrete/v2/sync/producer/?no-producer-pull&no-logo")]
        System.Threading.Tasks.Task<SyncProducerRequestResult> SendSyncProducerMixesRequest(SyncProducerRequest data, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This call uses no-producer-pull and no-plant, so it is the only producer variant without
        /// a no-logo flag.
        /// </summary>
        [Post("/backend/api/smartconcrete/v2/sync/producer/?no-producer-pull&no-plant")]
        System.Threading.Tasks.Task<SyncProducerRequestResult> SendSyncProducerLogoRequest(SyncProducerRequest data, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Transfers exist only for SmartRock and SmartConcrete; EvraVel has none.
        /// </summary>
        [Post("/backend/api/smartrock/v2/sync/transfer/")]
        System.Threading.Tasks.Task<string> SendTransferSRRequest(SyncTransferRequest data, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/backend/api/smartconcrete/v2/sync/transfer/")]
        System.Threading.Tasks.Task<string> SendTransferSCRequest(SyncTransferRequest data, CancellationToken cancellationToken = default(CancellationToken));
    }
}
