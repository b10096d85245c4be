/*
 * Posts an anonymous project access request and returns the reply body as a string. Unlike most
 * route interfaces here, it declares no Bearer Authorization header.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Core.Authentication.Model;

namespace Core.Authentication.CloudAuthenticationServices {
	public interface IProjectAccessAPI {
		[Post ("/backend/api/platform/request-project-access/")]
		Task<string> RequestAnonymousProjectAccess (AnonymousProjectAccess projectAccess, CancellationToken cancellationToken = default (CancellationToken));
	}
}
