namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Core.Authentication.Model;

    /// <summary>
    /// Cloud authentication service manager interface for the
    /// crediental manager (keychain SES web service)
    /// </summary>
    public interface ICloudAuthenticationServiceManager
    {
        /// <summary>
        /// Status of the cloud authentication
        /// </summary>
        CloudAuthenticationStatusType AuthStatus { get; }

        /// <summary>
        /// Raw token API, for callers that bypass the manager's own methods.
        /// </summary>
        IAuthApi AuthApiService { get; }

        /// <summary>
        /// Platform API, which sends the bearer header.
        /// </summary>
        IPlatformApi PlatformApiService { get; }

        /// <summary>
        /// Gets the user password login token.
        /// </summary>
        /// <returns>Task with the token string</returns>
        Task<Token> GetToken();

        /// <summary>
        /// Recover password
        /// </summary>
        /// <returns>Task with the recover password result</returns>
        Task<object> RecoverPassword(string email);

        /// <summary>
        /// Login using our smartrock user credentials.
        /// </summary>
        /// <param name="account">Account.</param>
        Task<Account> EvraVelLoginAsync(Account account);

        /// <summary>
        /// Login for the SmartRock product. It returns the resulting account.
        /// </summary>
        Task<Account> SmartRockLoginAsync(Account account);

        /// <summary>
        /// Login for the SmartConcrete product. It returns the resulting account.
        /// </summary>
        Task<Account> SmartConcreteLoginAsync(Account account);

        /// <summary>
        /// Sync the device information to the platform API.
        /// </summary>
        Task<bool> SyncDeviceInformationAsync();

        /// <summary>
        /// Logout from Smartrock user
        /// </summary>
        void LogoutSmartRockAsync();

        /// <summary>
        /// Logout from SmartConcrete user
        /// </summary>
        void LogoutSmartSmartConcreteAsync();

        /// <summary>
        /// Logout smartrock and smartconcrete users
        /// </summary>
        void LogoutEverythingAsync();

        /// <summary>
        /// Lists the companies available to the signed-in user.
        /// </summary>
        Task<List<PlatformUsers>> GetListOfCompanies();

        /// <summary>
        /// Sends a user invitation. The result type is untyped.
        /// </summary>
        Task<object> RequestInviteUser(InviteUserRequest details);

        /// <summary>
        /// Submits the feedback form. The result type is untyped.
        /// </summary>
        Task<object> RequestFeedbackForm(FeedbackFormRequest formRequest);

        /// <summary>
        /// Fetches the roles that can be assigned when inviting a user.
        /// </summary>
        Task<RolesListRequest> GetRoles();

        /// <summary>
        /// Makes the given company the current selection. It returns whether that succeeded.
        /// </summary>
        Task<bool> CompanySelection(PlatformUsers companySelected);

        /// <summary>
        /// Users of the currently selected company.
        /// </summary>
        Task<CompanyUserList> GetUserListForCompany();

        /// <summary>
        /// Users with access to the given project UUID.
        /// </summary>
        Task<CompanyUserList> GetUserListForProject(string projectuuid);

        /// <summary>
        /// Updates the signed-in user's own profile. It returns whether that succeeded.
        /// </summary>
        Task<bool> UpdateUserProfile(Account account);

        /// <summary>
        /// Updates a profile through the company-user endpoint.
        /// </summary>
        Task<bool> UpdateCompanyUserProfile(Account account);

        /// <summary>
        /// Changes the password and returns the server's message as text.
        /// </summary>
        Task<string> UpdatePassword(ChangePasswordRequest changePasswordRequest);

        /// <summary>
        /// Updates an existing invitation.
        /// </summary>
        Task<object> UpdateInvite(UserRequest request);

        /// <summary>
        /// Changes a user's access to projects.
        /// </summary>
        Task<object> UpdateProjectAccess(UserRequest request);

        /// <summary>
        /// Signs up a non-member company user.
        /// </summary>
        Task<object> RegisterCompany(RegisterCompany company);

        /// <summary>
        /// Resends the signup for a member company user.
        /// </summary>
        Task<object> ResendInviteRegisterCompany(RegisterCompany company);

        /// <summary>
        /// Requests access to an anonymous project. It returns the response text.
        /// </summary>
        Task<string> RequestAnonymousAccessProject(AnonymousProjectAccess projectAccess);

        /// <summary>
        /// Requests approval for the mix with the given UUID.
        /// </summary>
        Task<bool> SendProducerMixRequest(string mixUUID);

        /// <summary>
        /// This service, returns the producers that are using other clients (companies).
        /// </summary>
        Task<object> GetProducerClients();

        /// <summary>
        /// This service, returns the approved mix design by company and projects
        /// associated to that own company.
        /// </summary>
        Task<string> GetApprovedMixForCompany();

        /// <summary>
        /// To get the projectName using approved mix design
        /// </summary>
        /// <returns>list of projects with associated producers and mix names</returns>
        Task<System.Net.Http.HttpResponseMessage> GetProjectsUsingApprovedMix();

        /// <summary>
        /// To delete user from app.
        /// </summary>
        /// <returns>Mobile user response</returns>
        Task<string> RequestUserDeletion();

        /// <summary>
        ///  To get the list of producers from approved mixes
        /// </summary>
        /// <returns>Producers list</returns>
        Task<string> GetProducersFromApprovedMixes();
    }
}
