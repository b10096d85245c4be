/*
 * Posts company registration data, either to register or to resend the register email. Both return
 * the reply body as a string and declare no Authorization header.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Core.Authentication.Model;

namespace Core.Authentication.CloudAuthenticationServices {
	public interface IRegisterCompanyApi {
		[Post ("/backend/api/platform/user-register/")]
		Task<string> RequestRegisterCompany (RegisterCompany company, CancellationToken cancellationToken = default (CancellationToken));

		[Post ("/backend/api/platform/resend-register-email/")]
		Task<string> RequestResendInviteRegisterCompany (RegisterCompany company, CancellationToken cancellationToken = default (CancellationToken));
	}
}
