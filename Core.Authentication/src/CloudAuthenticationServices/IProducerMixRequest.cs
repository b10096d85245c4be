/*
 * Declares bearer-authorized Refit endpoints for sending a producer mix request and reading
 * approved mixes; every method returns the raw HttpResponseMessage, leaving status checks and body
 * parsing to the caller.
 */
namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.Authentication.Model;
    using Refit;

    [Headers("Authorization: Bearer")]
    public interface IProducerMixRequest
    {
        [Post("/backend/api/platform/producer-mix-request/")]
        Task<HttpResponseMessage> SendProducerMixRequest(ProducerMixRequest body, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Takes no company argument, unlike the per-company call below.
        /// </summary>
        [Get("/backend/api/platform/approved-mixes/")]
        Task<HttpResponseMessage> RequestToGetApprovedMixes(CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// uuid is put into the path and picks the company whose approved mixes are read.
        /// </summary>
        [Get("/backend/api/platform/{uuid}/approved-mixes/")]
        Task<HttpResponseMessage> RequestToGetApprovedMixesForCompany(string uuid, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Returns the producers that appear in approved mixes.
        /// </summary>
        [Get("/backend/api/platform/producers-mix-list/")]
        Task<HttpResponseMessage> RequestToGetProducersFromApprovedMixes(CancellationToken cancellationToken = new CancellationToken());
    }
}
