/*
 * Builds the sign-in page's presenter with an in-test FakeCloud and drives its sign-in and
 * password-recovery commands, checking which fields show errors and whether any request reaches
 * the cloud. Blank or malformed input is caught locally without a request. The tests that expect a
 * request give FakeCloud a 400 answer for the token or password-reset path and poll with
 * SceneFixture.Until, because those commands finish on background work.
 */
using System.Net;
using System.Threading.Tasks;
using SharedCode.UI.Scene.LoginAccount;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The sign-in page's checks: the login form and the password-recovery form.
    /// </summary>
    public class LoginAccountTests : IClassFixture<SceneFixture>
    {
        readonly FakeCloud _cloud = new FakeCloud();
        readonly LoginAccountPresenter _presenter;

        public LoginAccountTests()
        {
            SceneFixture.Start(_cloud);
            _presenter = (LoginAccountPresenter)new LoginAccountPage(null).BindingContext;
        }


        [Fact]
        public void EmptyPasswordSendsNothingAndClearsEarlierErrors()
        {
            var form = _presenter.AccountForm;
            form.UserName = "alice";
            form.Password = "";
            // Errors of an earlier attempt are set first, so the test can see that the rejected
            // sign-in clears them.
            form.LoginErrorText = "Login failed.";
            form.LoginHasError = form.UserNameHasError = form.PasswordHasError = true;

            _presenter.SignInCommand.Execute(null);

            Assert.Empty(_cloud.Requests);
            Assert.False(form.LoginHasError || form.UserNameHasError || form.PasswordHasError);
            Assert.Equal("", form.LoginErrorText);
        }

        [Fact]
        public async Task RefusedPasswordIsShownOnEveryField()
        {
            // invalid_grant with status 400 is the OAuth 2 error a token endpoint gives for a
            // refused password grant.
            _cloud.Answers["/backend/api/oauth/token/"] = (HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\"}");
            var form = _presenter.AccountForm;
            form.UserName = " alice ";
            form.Password = "wrong";

            _presenter.SignInCommand.Execute(null);
            await SceneFixture.Until(() => form.LoginHasError);

            // Appending "&" lets this match username=alice also when it is the last form field;
            // the match shows that " alice " was trimmed before sending.
            Assert.Contains("username=alice&", _cloud.Requests[0].Body + "&");
            Assert.Equal("The username or password is incorrect.", form.LoginErrorText);
            Assert.Equal(form.LoginErrorText, form.UserNameErrorText);
            Assert.Equal(form.LoginErrorText, form.PasswordErrorText);
            Assert.True(form.LoginHasError && form.UserNameHasError && form.PasswordHasError);
        }

        [Fact]
        public void RecoveryWithoutAnEmailAsksForOne()
        {
            // Whitespace alone counts as an empty address.
            _presenter.RecoverAccountForm.Email = "   ";

            _presenter.RecoverPasswordCommand.Execute(null);

            Assert.Equal("This field cannot be empty.", _presenter.RecoverAccountForm.EmailErrorText);
            Assert.True(_presenter.RecoverAccountForm.EmailHasError);
            Assert.Empty(_cloud.Requests);
        }

        [Fact]
        public void RecoveryWithAMalformedEmailIsRefused()
        {
            // An address whose domain has no suffix is refused with the same message the invite
            // form gives.
            _presenter.RecoverAccountForm.Email = "alice@site";

            _presenter.RecoverPasswordCommand.Execute(null);

            Assert.Equal("Please enter a valid email address.", _presenter.RecoverAccountForm.EmailErrorText);
            Assert.True(_presenter.RecoverAccountForm.EmailHasError);
            Assert.Empty(_cloud.Requests);
        }

        [Fact]
        public async Task RecoveryTheServerRefusesStaysOnTheFormWithTheFailure()
        {
            _cloud.Answers["/backend/api/auth/password/reset/"] = (HttpStatusCode.BadRequest, "{}");
            // The recovery view is shown first, so the test can check that a refused recovery
            // keeps it open.
            _presenter.ToogleLoginRecoverViewVisibility.Execute(null);
            _presenter.RecoverAccountForm.Email = " alice@site.test ";

            _presenter.RecoverPasswordCommand.Execute(null);
            await SceneFixture.Until(() => _presenter.RecoverAccountForm.HasError);

            Assert.Contains("alice@site.test", Assert.Single(_cloud.Requests).Body);
            Assert.Equal("The password could not be recovered.", _presenter.RecoverAccountForm.ErrorText);
            Assert.True(_presenter.RecoverAccountForm.HasError);
            // The server's refusal is a form-level error; the e-mail field itself stays valid.
            Assert.False(_presenter.RecoverAccountForm.EmailHasError);
            Assert.True(_presenter.AccountField.IsRecoverViewVisible);
        }
    }
}
