/*
 * Posts profile changes for the signed-in user or a company user. Each call returns the raw
 * HttpResponseMessage, so callers check the status themselves.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Core.Authentication.Model;

namespace Core.Authentication.CloudAuthenticationServices {
	[Headers ("Authorization: Bearer")]
	public interface IProfileUpdatesApi {
		[Post ("/backend/api/platform/update-logged-in-user/")]
		Task<HttpResponseMessage> RequestUpdateUserProfile (Account body, CancellationToken cancellationToken = default (CancellationToken));

		[Post ("/backend/api/platform/update-company-user/")]
		Task<HttpResponseMessage> RequestUpdateCompanyUserProfile (Account body, CancellationToken cancellationToken = default (CancellationToken));

		/// <summary>
		/// Same route as RequestUpdateUserProfile, but the body is a ChangePasswordRequest instead
		/// of an Account.
		/// </summary>
		[Post ("/backend/api/platform/update-logged-in-user/")]
		Task<HttpResponseMessage> RequestUpdateUserPassword (ChangePasswordRequest body, CancellationToken cancellationToken = default (CancellationToken));
	}
}
