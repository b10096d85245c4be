/*
 * Drives the cloud authentication manager's password login and logout against the server of the
 * class fixture, checking the shared current account and the manager's status. The constructor
 * runs before each test: it points the app at that server through the Dynamic environment and its
 * base URL, registers MD5 encryption and the HTTP handler factory, and logs out so that a login
 * left by an earlier test does not carry over through Account.Current.
 */
using System;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Core.DAL.APICloudServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.Utility.Services;
using Tests.Cloud;
using Xunit;

namespace Tests.CoreAuthentication
{
    /// <summary>
    /// Login through the cloud manager against the server stand-in, which takes only a password
    /// grant with the right password and answers the user's info only to the bearer of its token.
    /// </summary>
    public class LoginTests : IClassFixture<CloudServerProcess>
    {
        readonly CloudAuthenticationServiceManager _manager;

        public LoginTests(CloudServerProcess server)
        {
            TestSetup.Services();
            // With the Dynamic environment the server URL is DynamicApiBaseUrl as set
            // (UtilityTests checks this mapping), so requests go to the fixture's server.
            AppProperties.Instance().Environment = "Dynamic";
            AppProperties.Instance().DynamicApiBaseUrl = server.Url;
            GlobalValues.App = AppType.SmartRock;
            Encryptor.FuncMD5Encrypt = new EncryptionDelegator().MD5Encrypt;
            ServiceLocator.RegisterService<IHttpMessageHandlerFactory>(new HttpMessageHandlerFactory());
            _manager = new CloudAuthenticationServiceManager();
            _manager.LogoutEverythingAsync();
        }

        [Fact]
        public async Task LoginWithThePasswordFillsTheAccountFromTheUsersInfo()
        {
            var account = await _manager.SmartRockLoginAsync(new Account(AccountType.Cloud) { UserName = "alice@example.com", Password = "alice-pass" });

            // The login returns the shared Account.Current instance itself, so the later checks
            // read the same object.
            Assert.Same(Account.Current, account);
            Assert.Equal("Alice", Account.Current.FirstName);
            Assert.Equal("Demo Construction", Account.Current.CompanyName);
            Assert.Equal("owner", Account.Current.Role);
            Assert.True(Account.Current.EditGranted);
            Assert.Equal(CloudAuthenticationStatusType.PasswordLoggedIn, _manager.AuthStatus);
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndLeavesTheUserAnonymous()
        {
            // A refused grant comes back as InvalidTokenException and is not swallowed by the
            // manager.
            await Assert.ThrowsAsync<InvalidTokenException>(() =>
                _manager.SmartRockLoginAsync(new Account(AccountType.Cloud) { UserName = "alice", Password = "wrong" }));

            Assert.True(Account.Current.IsAnonymous);
        }

        [Fact]
        public async Task LogoutDropsTheToken()
        {
            await _manager.SmartRockLoginAsync(new Account(AccountType.Cloud) { UserName = "bob", Password = "bob-pass" });

            _manager.LogoutEverythingAsync();

            Assert.True(Account.Current.IsAnonymous);
            // Only leaving the password-logged-in state is required here, not a particular status
            // after logout.
            Assert.NotEqual(CloudAuthenticationStatusType.PasswordLoggedIn, _manager.AuthStatus);
        }
    }
}
