namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Threading.Tasks;
    using System.Threading;
    using Core.Authentication.Model;
    using Refit;

    /// <summary>
    /// To handle register company details operation.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IRegisterCompanyApi
    {
        /// <summary>
        /// To send register company details request
        /// </summary>
        /// <param name="company">Register company details</param>
        /// <param name="cancellationToken">To cancel the request</param>
        /// <returns>Success or failure response</returns>
        [Post("/backend/api/identity/signup/user/non-member/")]
        Task<string> RequestRegisterCompany(RegisterCompany company, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Uses the same body type as registration, but posts to the member signup endpoint.
        /// </summary>
        [Post("/backend/api/identity/signup/company-user/member/")]
        Task<string> RequestResendInviteRegisterCompany(RegisterCompany company, CancellationToken cancellationToken = new CancellationToken());
    }
}
