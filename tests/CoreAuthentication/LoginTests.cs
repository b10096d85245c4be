using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Properties;
using Newtonsoft.Json;
using Xunit;

namespace Tests.CoreAuthentication
{
    /// <summary>
    /// An in-test server: it checks the requests the app sends and answers from what it was sent.
    /// The bearer is filled from the manager's token callback as the app's head does.
    /// </summary>
    public class TestServer : HttpMessageHandler, IHttpMessageHandlerFactory
    {
        public const string Password = "secret";
        public readonly List<(HttpMethod Method, string Path, string Body, string Bearer)> Requests = new List<(HttpMethod, string, string, string)>();
        Func<Task<Token>> _getToken;

        public HttpMessageHandler GetHttpMessageHandler(Func<Task<Token>> getToken, Func<Task> removeToken)
        {
            _getToken = getToken;
            return this;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await AnswerAsync(request);
            response.RequestMessage = request;
            return response;
        }

        async Task<HttpResponseMessage> AnswerAsync(HttpRequestMessage request)
        {
            string bearer = null;
            if (request.Headers.Authorization != null)
            {
                bearer = (await _getToken())?.AccessToken;
            }
            string body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
            string path = request.RequestUri.AbsolutePath;
            Requests.Add((request.Method, path, body, bearer));

            if (path == "/backend/api/oauth/token/")
            {
                var form = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
                if (form["grant_type"] != "password" || form["password"] != Password)
                {
                    return new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("{\"error\":\"invalid_grant\"}") };
                }
                return Json(new { access_token = "token-of-" + form["username"], refresh_token = "refresh", token_type = "Bearer" });
            }
            if (path == "/backend/api/token-info/")
            {
                string user = bearer?.Replace("token-of-", "");
                return Json(new RequestLoggedInfoResult
                {
                    UUID = "user-1",
                    UserName = user,
                    PlatformUsers = new List<PlatformUsers>
                    {
                        new PlatformUsers
                        {
                            IsActive = true,
                            PlatformUsers_Company = new PlatformUsersCompany { UUID = "company-1", Name = "Builders", AccessApps = new List<string> { "SmartRock" } },
                            Roles = new PlatformUsersRoles { SmartRockRole = new PlatformUsersRole { RoleString = "Owner", Permissions = new List<PermissionType> { PermissionType.AppEdit } } }
                        }
                    }
                });
            }
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }

        static HttpResponseMessage Json(object value)
        {
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json") };
        }
    }

    public class LoginTests
    {
        readonly TestServer _server = new TestServer();
        readonly CloudAuthenticationServiceManager _manager;

        public LoginTests()
        {
            TestSetup.Services();
            AppProperties.Instance().Environment = "Local";
            AppProperties.Instance().LocalApiBaseUrl = "127.0.0.1";
            GlobalValues.App = AppType.SmartRock;
            ServiceLocator.RegisterService<IHttpMessageHandlerFactory>(_server);
            _manager = new CloudAuthenticationServiceManager();
            _manager.LogoutEverythingAsync();
        }

        [Fact]
        public async Task LoginSendsThePasswordGrantAndFillsTheAccount()
        {
            var account = await _manager.SmartRockLoginAsync(new Account(AccountType.Cloud) { UserName = "ann@site.test", Password = TestServer.Password });

            var grant = _server.Requests[0];
            Assert.Equal(HttpMethod.Post, grant.Method);
            Assert.Contains("grant_type=password", grant.Body);
            Assert.Contains("username=ann%40site.test", grant.Body);
            var info = _server.Requests.Single(r => r.Path == "/backend/api/token-info/");
            Assert.Equal("token-of-ann@site.test", info.Bearer);

            Assert.Same(Account.Current, account);
            Assert.Equal("ann@site.test", Account.Current.UserName);
            Assert.Equal("Builders", Account.Current.CompanyName);
            Assert.True(Account.Current.EditGranted);
            Assert.Equal(CloudAuthenticationStatusType.PasswordLoggedIn, _manager.AuthStatus);
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndLeavesTheUserAnonymous()
        {
            await Assert.ThrowsAsync<InvalidTokenException>(() =>
                _manager.SmartRockLoginAsync(new Account(AccountType.Cloud) { UserName = "ann@site.test", Password = "wrong" }));

            Assert.True(Account.Current.IsAnonymous);
            Assert.DoesNotContain(_server.Requests, r => r.Path == "/backend/api/token-info/");
        }

        [Fact]
        public async Task LogoutDropsTheToken()
        {
            await _manager.SmartRockLoginAsync(new Account(AccountType.Cloud) { UserName = "ann@site.test", Password = TestServer.Password });

            _manager.LogoutEverythingAsync();

            Assert.True(Account.Current.IsAnonymous);
            Assert.NotEqual(CloudAuthenticationStatusType.PasswordLoggedIn, _manager.AuthStatus);
        }
    }
}
