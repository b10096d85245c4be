/*
 * Declares Refit endpoints for listing company or project users and for changing invitations or
 * project access; the interface-level header adds a Bearer Authorization header to every call.
 */
namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Threading.Tasks;
    using System.Threading;
    using Core.Authentication.Model;
    using Refit;

    /// <summary>
    /// To handle manage users operations.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IManageUsersAPI
    {
        /// <summary>
        /// Shares the CompanyUsersListResponse shape with the per-project call below.
        /// </summary>
        [Get("/backend/api/platform/company-users/")]
        Task<CompanyUsersListResponse> GetCompanyUsers(CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Refit puts projectUuid into the project-uuid query value, so one call lists one project.
        /// </summary>
        [Get("/backend/api/platform/project-users/?project-uuid={projectUuid}")]
        Task<CompanyUsersListResponse> GetProjectUsers(string projectUuid, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// The reply is deserialized as an untyped object, so callers must inspect it themselves.
        /// </summary>
        [Post("/backend/api/platform/update-invitation/")]
        Task<object> UpdateInvite(UserRequest details, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Takes the same UserRequest body as UpdateInvite.
        /// </summary>
        [Post("/backend/api/platform/update-project-access/")]
        Task<object> UpdateProjectAccess(UserRequest details, CancellationToken cancellationToken = new CancellationToken());
    }
}
