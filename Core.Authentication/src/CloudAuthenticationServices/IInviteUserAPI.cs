namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Threading.Tasks;
    using System.Threading;
    using Core.Authentication.Model;
    using Refit;

    /// <summary>
    /// To handle invite user operation.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IInviteUserAPI
    {
        /// <summary>
        /// To send invite user request
        /// </summary>
        /// <param name="body">System email user details</param>
        /// <param name="cancellationToken">To cancel the request</param>
        /// <returns>Success or failure response</returns>
        [Post("/backend/api/platform/invite-user/")]
        Task<string> RequestInviteUser(InviteUserRequest body, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Request to get roles list to invite user
        /// </summary>
        /// <param name="cancellationToken">To cancel the request</param>
        /// <returns>Roles list result</returns>
        [Get("/backend/api/platform/get-roles/")]
        Task<RolesListRequest> RequestToGetRoles(CancellationToken cancellationToken = new CancellationToken());
    }
}
