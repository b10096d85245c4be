namespace Core.Authentication.CloudAuthenticationServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.Authentication.Model;
    using Core.Authentication.Services;
    using Core.Utility;
    using Core.Utility.Exceptions;
    using Core.Utility.Properties;
    using Core.Utility.Services;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Refit;

    /// <summary>
    /// Talks to the platform API for everything about the user: token, login and logout,
    /// companies, users, profile, device and the producer/mix requests.
    /// One HttpClient (handler from the registered IHttpMessageHandlerFactory, base address from
    /// PropertyGenerator.GetServerURL()) carries every Refit client; UpdateHttpClientServices
    /// rebuilds them all, so a changed environment applies from the next rebuild.
    /// The token is one for the whole process and kept in LocalStorage: a password token while a
    /// user is signed in (renewed with its refresh token after a 401), a client_credentials token
    /// while the account is anonymous.
    /// </summary>
    public class CloudAuthenticationServiceManager : ICloudAuthenticationServiceManager
    {
        #region Keys
        private const string KeyToken = "Core.Authentication.CloudAuthenticationServices.CloudAuthenticationServiceManager.KeyToken";
        #endregion

        #region Shared state
        // Every instance (the singleton and the ones made for a single sync) uses the same token.
        private static Token _token;
        private static bool _tokenLoaded;
        private static readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1, 1);
        private static bool _passwordLoginInProgress;

        /// <summary>
        /// Refit clients read and write JSON with Json.NET, so the models' JsonProperty names hold.
        /// An exception from the handler (InvalidTokenException, a network error) reaches the
        /// callers as thrown, because they catch it by its type.
        /// </summary>
        protected static readonly RefitSettings Settings = new RefitSettings(new NewtonsoftJsonContentSerializer())
        {
            TransportExceptionFactory = (request, exception, cancellationToken) => exception
        };

        /// <summary>
        /// Set at logout so that a running sync loop stops after its current round.
        /// </summary>
        public static bool stopSync { get; set; }
        #endregion

        private readonly AccountType _accountType;

        public CloudAuthenticationServiceManager(AccountType accountType = AccountType.CloudAccount)
        {
            _accountType = accountType;
        }

        #region Properties
        /// <summary>
        /// The client every Refit service of this instance sends through.
        /// </summary>
        public HttpClient HttpClient { get; protected set; }

        /// <summary>
        /// The account the requests are made for.
        /// </summary>
        protected Account User => Account.Current;

        /// <summary>
        /// Anonymous for an anonymous account (or when this instance was made for one),
        /// PasswordLoggedIn when a user is signed in with a token, OnPasswordLogin during a login,
        /// UNAUTHENTICATE when a user account is asked for and nobody is signed in.
        /// </summary>
        public CloudAuthenticationStatusType AuthStatus
        {
            get
            {
                if (_passwordLoginInProgress)
                {
                    return CloudAuthenticationStatusType.OnPasswordLogin;
                }

                var type = _accountType;
                if (type == AccountType.Unknown || type == AccountType.Current)
                {
                    type = User.CurrentAccountType;
                }

                if (type == AccountType.Anonymous)
                {
                    return CloudAuthenticationStatusType.Anonymous;
                }

                return !User.IsAnonymous && LoadToken() != null
                    ? CloudAuthenticationStatusType.PasswordLoggedIn
                    : CloudAuthenticationStatusType.UNAUTHENTICATE;
            }
        }

        public IAuthApi AuthApiService { get; set; }
        public IPlatformApi PlatformApiService { get; set; }
        public IDeleteUserAPI DeleteUserApiService { get; set; }
        public IFeedbackFormApi FeedbackFormApiService { get; set; }
        public IInviteUserAPI InviteUserApiService { get; set; }
        public IManageUsersAPI ManageUsersApiService { get; set; }
        public IProducerClientsRequest ProducerClientsApiService { get; set; }
        public IProducerMixRequest ProducerMixApiService { get; set; }
        public IProfileUpdatesApi ProfileUpdatesApiService { get; set; }
        public IProjectAccessAPI ProjectAccessApiService { get; set; }
        public IRegisterCompanyApi RegisterCompanyApiService { get; set; }
        #endregion

        #region Http client

        /// <summary>
        /// Builds a new HttpClient and every Refit client on it.
        /// </summary>
        public virtual void UpdateHttpClientServices()
        {
            HttpClient = CreateHttpClient(GetToken, RemoveToken);

            // The token calls carry no bearer. They get a client of their own, so that a 401 from
            // the token endpoint never enters the handler's remove-and-resend loop of the others.
            AuthApiService = RestService.For<IAuthApi>(CreateHttpClient(GetToken, RemoveToken), Settings);
            PlatformApiService = RestService.For<IPlatformApi>(HttpClient, Settings);
            DeleteUserApiService = RestService.For<IDeleteUserAPI>(HttpClient, Settings);
            FeedbackFormApiService = RestService.For<IFeedbackFormApi>(HttpClient, Settings);
            InviteUserApiService = RestService.For<IInviteUserAPI>(HttpClient, Settings);
            ManageUsersApiService = RestService.For<IManageUsersAPI>(HttpClient, Settings);
            ProducerClientsApiService = RestService.For<IProducerClientsRequest>(HttpClient, Settings);
            ProducerMixApiService = RestService.For<IProducerMixRequest>(HttpClient, Settings);
            ProfileUpdatesApiService = RestService.For<IProfileUpdatesApi>(HttpClient, Settings);
            ProjectAccessApiService = RestService.For<IProjectAccessAPI>(HttpClient, Settings);
            RegisterCompanyApiService = RestService.For<IRegisterCompanyApi>(HttpClient, Settings);
        }

        /// <summary>
        /// The handler (from the registered factory) adds the device and company headers,
        /// compresses bodies and puts the token on the requests that carry an Authorization header.
        /// </summary>
        protected static HttpClient CreateHttpClient(Func<Task<Token>> getToken, Func<Task> removeToken)
        {
            var handler = ServiceLocator.GetService<IHttpMessageHandlerFactory>().GetHttpMessageHandler(getToken, removeToken);
            return new HttpClient(handler) { BaseAddress = new Uri(PropertyGenerator.GetServerURL()) };
        }

        /// <summary>
        /// Builds the clients on first use when nobody has called UpdateHttpClientServices yet.
        /// </summary>
        private void EnsureServices()
        {
            if (HttpClient == null)
            {
                UpdateHttpClientServices();
            }
        }

        #endregion

        #region Token

        /// <summary>
        /// The token to send: the kept one while it has an access token; otherwise a new one, from
        /// the refresh token for a signed-in user or from the anonymous client for an anonymous
        /// account. Null when a signed-in user's token can't be renewed (the handler then throws
        /// InvalidTokenException).
        /// </summary>
        public async Task<Token> GetToken()
        {
            EnsureServices();
            await _tokenLock.WaitAsync();
            try
            {
                var token = LoadToken();
                if (token?.AccessToken != null)
                {
                    return token;
                }

                if (User.IsAnonymous)
                {
                    token = await AuthApiService.GetToken(AnonymousGrant());
                }
                else if (token?.RefreshToken != null)
                {
                    try
                    {
                        token = await AuthApiService.GetToken(RefreshGrant(token.RefreshToken));
                    }
                    catch (ApiException)
                    {
                        // The server refused the refresh token: the user has to log in again.
                        token = null;
                    }
                }

                StoreToken(token?.AccessToken != null ? token : null);
                return LoadToken();
            }
            finally
            {
                _tokenLock.Release();
            }
        }

        /// <summary>
        /// Called by the handler after a 401: drops the access token and keeps the refresh token,
        /// so that the next GetToken renews it.
        /// </summary>
        private async Task RemoveToken()
        {
            await _tokenLock.WaitAsync();
            try
            {
                var token = LoadToken();
                StoreToken(token?.RefreshToken != null ? new Token { RefreshToken = token.RefreshToken } : null);
            }
            finally
            {
                _tokenLock.Release();
            }
        }

        private static Token LoadToken()
        {
            if (!_tokenLoaded)
            {
                var json = LocalStorage.GetString(KeyToken);
                _token = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Token>(json);
                _tokenLoaded = true;
            }

            return _token;
        }

        private static void StoreToken(Token token)
        {
            _token = token;
            _tokenLoaded = true;
            if (token == null)
            {
                LocalStorage.Remove(KeyToken);
            }
            else
            {
                LocalStorage.Save(KeyToken, JsonConvert.SerializeObject(token));
            }
            LocalStorage.Commit();
        }

        private static Dictionary<string, object> PasswordGrant(Account account)
        {
            return new Dictionary<string, object>
            {
                { "grant_type", GTConstant.GrantTypePassword },
                { "username", account.UserName },
                { "password", account.Password },
                { "client_id", GTConstant.ClientIDPassword },
                { "client_secret", GTConstant.ClientSecretPassword }
            };
        }

        private static Dictionary<string, object> RefreshGrant(string refreshToken)
        {
            return new Dictionary<string, object>
            {
                { "grant_type", GTConstant.GrantTypeRefreshToken },
                { "refresh_token", refreshToken },
                { "client_id", GTConstant.ClientIDPassword },
                { "client_secret", GTConstant.ClientSecretPassword }
            };
        }

        private static Dictionary<string, object> AnonymousGrant()
        {
            return new Dictionary<string, object>
            {
                { "grant_type", GTConstant.GrantTypeAnonymous },
                { "client_id", GTConstant.ClientIDAnonymous },
                { "client_secret", GTConstant.ClientSecretAnonymous },
                { "scope", GTConstant.Scope }
            };
        }

        #endregion

        #region Login and logout

        public Task<Account> EvraVelLoginAsync(Account account)
        {
            return PasswordLoginAsync(account, AppType.EvraVel);
        }

        public Task<Account> SmartRockLoginAsync(Account account)
        {
            return PasswordLoginAsync(account, AppType.SmartRock);
        }

        public Task<Account> SmartConcreteLoginAsync(Account account)
        {
            return PasswordLoginAsync(account, AppType.SmartConcrete);
        }

        /// <summary>
        /// With an account: password grant with its user name and password, then token-info with
        /// that token. The user becomes Account.Current (and the token is kept) only when the
        /// company and the user are granted the app; otherwise the returned account tells why and
        /// nothing changes. A refused user name or password throws InvalidTokenException.
        /// Without an account: refreshes the signed-in user from token-info.
        /// </summary>
        private async Task<Account> PasswordLoginAsync(Account account, AppType app)
        {
            EnsureServices();
            if (account == null)
            {
                return await RefreshLoggedInAccountAsync(app);
            }

            _passwordLoginInProgress = true;
            try
            {
                Token token;
                try
                {
                    token = await AuthApiService.GetToken(PasswordGrant(account));
                }
                catch (ApiException ex) when (ex.StatusCode == HttpStatusCode.BadRequest || ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new InvalidTokenException();
                }

                if (token?.AccessToken == null)
                {
                    throw new InvalidTokenException();
                }

                // The new token is used for this request alone until the login is accepted.
                var pending = token;
                var loginClient = CreateHttpClient(
                    () => Task.FromResult(pending?.AccessToken != null ? pending : null),
                    () => { pending = null; return Task.CompletedTask; });
                var info = await RestService.For<IPlatformApi>(loginClient, Settings).RequestLoggedInfo();

                var loggedIn = ToAccount(info, User.CompanyUUID, app);
                if (string.IsNullOrEmpty(loggedIn.UserName))
                {
                    loggedIn.UserName = account.UserName;
                }
                SetLoggedIn(loggedIn, app, IsGranted(loggedIn, app));

                if (!IsLoggedIn(loggedIn, app))
                {
                    return loggedIn;
                }

                StoreToken(token);
                loggedIn.Save();
                return User;
            }
            finally
            {
                _passwordLoginInProgress = false;
            }
        }

        /// <summary>
        /// Reads the signed-in user again; a user who lost the grant is logged out of the app.
        /// </summary>
        private async Task<Account> RefreshLoggedInAccountAsync(AppType app)
        {
            if (User.IsAnonymous)
            {
                return User;
            }

            var info = await PlatformApiService.RequestLoggedInfo();
            var refreshed = ToAccount(info, User.CompanyUUID, app);
            refreshed.SmartRockLoggedIn = User.SmartRockLoggedIn;
            refreshed.SmartConcreteLoggedIn = User.SmartConcreteLoggedIn;
            refreshed.EvraVelLoggedIn = User.EvraVelLoggedIn;

            if (IsGranted(refreshed, app))
            {
                refreshed.Save();
            }
            else
            {
                SetLoggedIn(User, app, false);
                LogoutIfNoAppLeft();
            }

            return User;
        }

        public void LogoutSmartRockAsync()
        {
            User.SmartRockLoggedIn = false;
            LogoutIfNoAppLeft();
        }

        public void LogoutSmartSmartConcreteAsync()
        {
            User.SmartConcreteLoggedIn = false;
            LogoutIfNoAppLeft();
        }

        /// <summary>
        /// Drops the token and makes the account anonymous again. The server has no logout call.
        /// </summary>
        public void LogoutEverythingAsync()
        {
            stopSync = true;
            StoreToken(null);
            Account.RoleList = null;
            User.CopyFrom(new Account(AccountType.Anonymous));
            User.Save();
        }

        private void LogoutIfNoAppLeft()
        {
            if (!User.SmartRockLoggedIn && !User.SmartConcreteLoggedIn && !User.EvraVelLoggedIn)
            {
                LogoutEverythingAsync();
            }
            else
            {
                User.Save();
            }
        }

        /// <summary>
        /// The user from token-info, in the company kept before if it is still listed, else the
        /// first active one open to the app, else the first one.
        /// </summary>
        private static Account ToAccount(RequestLoggedInfoResult info, string companyUUID, AppType app)
        {
            var companies = info?.PlatformUsers ?? new List<PlatformUsers>();
            var company = companies.FirstOrDefault(p => p.PlatformUsers_Company?.UUID != null && p.PlatformUsers_Company.UUID == companyUUID)
                ?? companies.FirstOrDefault(p => p.IsActive && (p.PlatformUsers_Company?.AccessApps?.Any(a => string.Equals(a, app.ToString(), StringComparison.OrdinalIgnoreCase)) ?? false))
                ?? companies.FirstOrDefault();

            return new Account(AccountType.Cloud)
            {
                UUID = info?.UUID,
                UserName = info?.UserName,
                FirstName = info?.FirstName,
                LastName = info?.LastName,
                IsStaff = info?.IsStaff ?? false,
                PlatformUsers = companies,
                CompanyUUID = company?.PlatformUsers_Company?.UUID
            };
        }

        /// <summary>
        /// The company opens the app to its users, the user has a role and permissions in it, and
        /// the membership is active. EvraVel goes by the SmartRock grants.
        /// </summary>
        private static bool IsGranted(Account account, AppType app)
        {
            bool granted = app == AppType.SmartConcrete
                ? account.CompanySmartConcreteGranted && account.UserSmartConcreteGranted
                : account.CompanySmartRockGranted && account.UserSmartRockGranted;

            return granted && account.IsActive && account.Permissions.Count > 0;
        }

        private static void SetLoggedIn(Account account, AppType app, bool loggedIn)
        {
            switch (app)
            {
                case AppType.SmartConcrete:
                    account.SmartConcreteLoggedIn = loggedIn;
                    break;
                case AppType.EvraVel:
                    account.EvraVelLoggedIn = loggedIn;
                    break;
                default:
                    account.SmartRockLoggedIn = loggedIn;
                    break;
            }
        }

        private static bool IsLoggedIn(Account account, AppType app)
        {
            switch (app)
            {
                case AppType.SmartConcrete:
                    return account.SmartConcreteLoggedIn;
                case AppType.EvraVel:
                    return account.EvraVelLoggedIn;
                default:
                    return account.SmartRockLoggedIn;
            }
        }

        #endregion

        #region Password and device

        /// <summary>
        /// Returns the server's HttpResponseMessage; success means the reset mail is on its way.
        /// </summary>
        public async Task<object> RecoverPassword(string email)
        {
            EnsureServices();
            return await AuthApiService.RecoverPassword(new RecoverPasswordRequest { Email = email });
        }

        /// <summary>
        /// Sends this device (id, model, OS, app version and push token) to the platform.
        /// </summary>
        public async Task<bool> SyncDeviceInformationAsync()
        {
            EnsureServices();
            var platform = DeviceManager.GetPlatform();
            var osType = OSType.Unknown;
            if (string.Equals(platform, "iOS", StringComparison.OrdinalIgnoreCase))
            {
                osType = OSType.IOS;
            }
            else if (string.Equals(platform, "Android", StringComparison.OrdinalIgnoreCase))
            {
                osType = OSType.Android;
            }

            var device = new DeviceApp
            {
                DeviceID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID,
                Name = DeviceManager.GetModel(),
                OSType = ((int)osType).ToString(),
                OSVersion = DeviceManager.GetOSVersion(),
                AppVersion = ServiceLocator.GetService<IAppInfo>().AppVersion,
                AppName = ((int)GlobalValues.App).ToString(),
                DeviceToken = DeviceProperties.Instance().DeviceToken
            };

            await PlatformApiService.RequestUpdateDeviceInfo(device);
            return true;
        }

        #endregion

        #region Companies and users

        /// <summary>
        /// The user's companies from token-info; Account.Current keeps the list.
        /// </summary>
        public async Task<List<PlatformUsers>> GetListOfCompanies()
        {
            EnsureServices();
            var info = await PlatformApiService.RequestLoggedInfo();
            var companies = info?.PlatformUsers ?? new List<PlatformUsers>();
            User.PlatformUsers = companies;
            User.Save();
            return companies;
        }

        /// <summary>
        /// Switches the account to the given company and asks token-info again with that company
        /// (the handler sends it as company-uuid). True when the server lists an active membership
        /// of it; otherwise the previous company stays selected.
        /// </summary>
        public async Task<bool> CompanySelection(PlatformUsers companySelected)
        {
            EnsureServices();
            var companyUUID = companySelected?.PlatformUsers_Company?.UUID;
            if (companyUUID == null)
            {
                return false;
            }

            var previous = User.CompanyUUID;
            User.CompanyUUID = companyUUID;
            try
            {
                var info = await PlatformApiService.RequestLoggedInfo();
                var membership = info?.PlatformUsers?.FirstOrDefault(p => p.PlatformUsers_Company?.UUID == companyUUID);
                if (membership == null || !membership.IsActive)
                {
                    User.CompanyUUID = previous;
                    return false;
                }

                User.PlatformUsers = info.PlatformUsers;
                User.Save();
                return true;
            }
            catch
            {
                User.CompanyUUID = previous;
                throw;
            }
        }

        public async Task<object> RequestInviteUser(InviteUserRequest details)
        {
            EnsureServices();
            return await InviteUserApiService.RequestInviteUser(details);
        }

        public async Task<RolesListRequest> GetRoles()
        {
            EnsureServices();
            return await InviteUserApiService.RequestToGetRoles();
        }

        public async Task<CompanyUserList> GetUserListForCompany()
        {
            EnsureServices();
            var response = await ManageUsersApiService.GetCompanyUsers();
            return new CompanyUserList(response?.Users);
        }

        public async Task<CompanyUserList> GetUserListForProject(string projectuuid)
        {
            EnsureServices();
            var response = await ManageUsersApiService.GetProjectUsers(projectuuid);
            return new CompanyUserList(response?.Users);
        }

        public async Task<object> UpdateInvite(UserRequest request)
        {
            EnsureServices();
            return await ManageUsersApiService.UpdateInvite(request);
        }

        public async Task<object> UpdateProjectAccess(UserRequest request)
        {
            EnsureServices();
            return await ManageUsersApiService.UpdateProjectAccess(request);
        }

        public async Task<string> RequestUserDeletion()
        {
            EnsureServices();
            return await DeleteUserApiService.RequestUserDeletion();
        }

        public async Task<object> RequestFeedbackForm(FeedbackFormRequest formRequest)
        {
            EnsureServices();
            return await FeedbackFormApiService.RequestFeedbackForm(formRequest);
        }

        #endregion

        #region Profile

        public async Task<bool> UpdateUserProfile(Account account)
        {
            EnsureServices();
            var response = await ProfileUpdatesApiService.RequestUpdateUserProfile(account);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateCompanyUserProfile(Account account)
        {
            EnsureServices();
            var response = await ProfileUpdatesApiService.RequestUpdateCompanyUserProfile(account);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The server's message, whatever the status (see GTConstant.ChangePasswordResponse).
        /// </summary>
        public async Task<string> UpdatePassword(ChangePasswordRequest changePasswordRequest)
        {
            EnsureServices();
            var response = await ProfileUpdatesApiService.RequestUpdateUserPassword(changePasswordRequest);
            return MessageText(await response.Content.ReadAsStringAsync());
        }

        #endregion

        #region Registration and project access

        /// <summary>
        /// The server's quoted company code (GTConstant.company*).
        /// </summary>
        public async Task<object> RegisterCompany(RegisterCompany company)
        {
            EnsureServices();
            return await RegisterCompanyApiService.RequestRegisterCompany(company);
        }

        public async Task<object> ResendInviteRegisterCompany(RegisterCompany company)
        {
            EnsureServices();
            return await RegisterCompanyApiService.RequestResendInviteRegisterCompany(company);
        }

        public async Task<string> RequestAnonymousAccessProject(AnonymousProjectAccess projectAccess)
        {
            EnsureServices();
            return await ProjectAccessApiService.RequestAnonymousProjectAccess(projectAccess);
        }

        #endregion

        #region Producers and mixes

        /// <summary>
        /// True when the server accepted the request.
        /// </summary>
        public async Task<bool> SendProducerMixRequest(string mixUUID)
        {
            EnsureServices();
            var response = await ProducerMixApiService.SendProducerMixRequest(new ProducerMixRequest { MixUUID = mixUUID });
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The server's HttpResponseMessage; its body is a JSON array of producer clients.
        /// </summary>
        public async Task<object> GetProducerClients()
        {
            EnsureServices();
            return await ProducerClientsApiService.GetProducerClients();
        }

        /// <summary>
        /// The JSON array of the mixes approved for the selected company (or for the user when no
        /// company is selected).
        /// </summary>
        public async Task<string> GetApprovedMixForCompany()
        {
            EnsureServices();
            var response = string.IsNullOrEmpty(User.CompanyUUID)
                ? await ProducerMixApiService.RequestToGetApprovedMixes()
                : await ProducerMixApiService.RequestToGetApprovedMixesForCompany(User.CompanyUUID);
            return await SuccessContent(response);
        }

        public async Task<HttpResponseMessage> GetProjectsUsingApprovedMix()
        {
            EnsureServices();
            return await ProducerClientsApiService.GetProjectsUsingApprovedMix();
        }

        /// <summary>
        /// The JSON array of producers (with plants and mixes) of the approved mixes.
        /// </summary>
        public async Task<string> GetProducersFromApprovedMixes()
        {
            EnsureServices();
            var response = await ProducerMixApiService.RequestToGetProducersFromApprovedMixes();
            return await SuccessContent(response);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The body of a successful response; a failed one throws ApiException like a typed call.
        /// </summary>
        private static async Task<string> SuccessContent(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw await ApiException.Create(response.RequestMessage, response.RequestMessage?.Method, response, Settings);
            }

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// A body that is a JSON string gives its value; any other body is returned as sent.
        /// </summary>
        private static string MessageText(string body)
        {
            try
            {
                var token = JToken.Parse(body);
                return token.Type == JTokenType.String ? token.Value<string>() : body;
            }
            catch (JsonException)
            {
                return body;
            }
        }

        #endregion
    }
}
