/*
 * Two GET calls, one for the producer-client list and one for projects using approved mixes. Both
 * return the raw HttpResponseMessage, so callers must check the status and read the body
 * themselves.
 */
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Authentication.CloudAuthenticationServices {
	[Headers ("Authorization: Bearer")]
	public interface IProducerClientsRequest {
		[Get ("/backend/api/smartrock/producer-clients/")]
		Task<HttpResponseMessage> GetProducerClients (CancellationToken cancellationToken = default (CancellationToken));

		[Get("/backend/api/smartrock/producer-client/projects/")]
		Task<HttpResponseMessage> GetProjectsUsingApprovedMix(CancellationToken cancellationToken = default(CancellationToken));
	}
}
