/*
 * Refit describes calls that send a mix access request and read approved mixes and their
 * producers. Each call returns the raw HttpResponseMessage, so status checks and body parsing fall
 * to the caller.
 */
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;

namespace Core.Authentication.CloudAuthenticationServices {
	[Headers ("Authorization: Bearer")]
	public interface IProducerMixRequest {
		[Post ("/backend/api/smartrock/mix/access/")]
		Task<HttpResponseMessage> SendProducerMixRequest (ProducerMixRequest body, CancellationToken cancellationToken = default (CancellationToken));

		[Get ("/backend/api/smartrock/producer-client/mixes/")]
		Task<HttpResponseMessage> RequestToGetApprovedMixes (CancellationToken cancellationToken = default (CancellationToken));

		/// <summary>
		/// Same route as RequestToGetApprovedMixes. The only difference is the company-uuid request
		/// header, which is set from uuid.
		/// </summary>
		[Get ("/backend/api/smartrock/producer-client/mixes/")]
		Task<HttpResponseMessage> RequestToGetApprovedMixesForCompany ([Header ("company-uuid")] string uuid, CancellationToken cancellationToken = default (CancellationToken));

		/// <summary>
		/// A separate route that lists producers from approved mixes rather than the mixes
		/// themselves.
		/// </summary>
		[Get ("/backend/api/smartrock/producer-client/producers-approved-mixes/")]
		Task<HttpResponseMessage> RequestToGetProducersFromApprovedMixes (CancellationToken cancellationToken = default (CancellationToken));
	}
}
