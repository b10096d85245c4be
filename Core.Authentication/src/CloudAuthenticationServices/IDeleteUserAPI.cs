namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Threading.Tasks;
    using System.Threading;
    using Refit;

    /// <summary>
    /// To process delete user api request/response.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IDeleteUserAPI
    {
        /// <summary>
        /// To process delete user api request/response to remove mobile user from the platform.
        /// </summary>
        /// <param name="cancellationToken">To cancel the request</param>
        /// <returns>Mobile user response</returns>
        [Delete("/backend/api/platform/delete-user/")]
        Task<string> RequestUserDeletion(CancellationToken cancellationToken = new CancellationToken());
    }
}
