/*
 * Declares bearer-authorized Refit endpoints for editing a user profile, a company-user profile
 * and a password, each returning the raw HTTP response.
 */
namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;
    using Core.Authentication.Model;

    [Headers("Authorization: Bearer")]
    public interface IProfileUpdatesApi
    {
        /// <summary>
        /// Sends the same Account body as the company-user call; only the route differs.
        /// </summary>
        [Post("/backend/api/profile/edit/user/")]
        Task<HttpResponseMessage> RequestUpdateUserProfile(Account body, CancellationToken cancellationToken = new CancellationToken());

        [Post("/backend/api/profile/edit/company-user/")]
        Task<HttpResponseMessage> RequestUpdateCompanyUserProfile(Account body, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// The ChangePasswordRequest body is serialized by Refit's configured content serializer.
        /// </summary>
        [Post("/backend/api/profile/edit/user-password/")]
        Task<HttpResponseMessage> RequestUpdateUserPassword(ChangePasswordRequest body, CancellationToken cancellationToken = new CancellationToken());
    }
}
