/*
 * Declares Refit platform endpoints for token details, device registration and the latest app
 * version.
 */
namespace Core.Authentication.CloudAuthenticationServices
{
    using Core.Authentication.Model;
    using Refit;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Every method here sends an Authorization header with the Bearer scheme; the token value is
    /// not written in these declarations.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IPlatformApi
    {
        [Post("/backend/api/token-info/")]
        Task<RequestLoggedInfoResult> RequestLoggedInfo(CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// The DeviceApp body goes through Refit's configured content serializer, not form
        /// encoding.
        /// </summary>
        [Post("/backend/api/platform/update-mobile-device/")]
        Task<string> RequestUpdateDeviceInfo([Body(BodySerializationMethod.Serialized)] DeviceApp body, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// appType is put into the URL path.
        /// </summary>
        [Get("/backend/api/platform/get-mobile-version/{appType}")]
        Task<AppDetails> RequestLatestAppVersion(int appType, CancellationToken cancellationToken = new CancellationToken());
    }
}
