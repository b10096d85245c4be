/*
 * Declares two bearer-authorized GET endpoints about producer clients and approved mix designs,
 * each returning the raw HTTP response.
 */
namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;

    [Headers("Authorization: Bearer")]
    public interface IProducerClientsRequest
    {
        [Get("/backend/api/platform/producer-clients/")]
        Task<HttpResponseMessage> GetProducerClients(CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// The approval-status query value is fixed in the route, so this call only asks for
        /// approved designs.
        /// </summary>
        [Get("/backend/api/platform/company/approved-mix-designs/?approval-status=approved")]
        Task<HttpResponseMessage> GetProjectsUsingApprovedMix(CancellationToken cancellationToken = new CancellationToken());
    }
}
