/*
 * Refit turns each method here into an HTTP call to the platform backend: one fetches the
 * signed-in user's details, one posts device details and one asks for the latest app version.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Core.Authentication.Model;

namespace Core.Authentication.CloudAuthenticationServices {
	/// <summary>
	/// The header gives only the Bearer scheme, with no token after it.
	/// </summary>
	[Headers ("Authorization: Bearer")]
	public interface IPlatformApi {
		[Get ("/backend/api/platform/users/me/")]
		Task<RequestLoggedInfoResult> RequestLoggedInfo (CancellationToken cancellationToken = default (CancellationToken));

		[Post ("/backend/api/platform/device/update/")]
		Task<string> RequestUpdateDeviceInfo (DeviceApp body, CancellationToken cancellationToken = default (CancellationToken));

		/// <summary>
		/// appType fills the type query value, so appType 2 requests latest_app_version/?type=2.
		/// </summary>
		[Get ("/backend/api/platform/latest_app_version/?type={appType}")]
		Task<AppDetails> RequestLatestAppVersion (int appType, CancellationToken cancellationToken = default (CancellationToken));
	}
}
