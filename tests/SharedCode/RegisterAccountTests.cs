/*
 * Tests of the create-company form's checks: the constructor fills the form with valid values,
 * each test breaks one field, taps the bottom button, and reads the flags and error texts on the
 * presenter's fields object. FakeCloud records every request, so an empty request list shows that
 * a check stopped the send. Its Answers map lets a test script a reply. Runs that reach the terms
 * check are wrapped in SceneFixture.DialogsDuring, which returns the dialog texts shown. The async
 * test waits with SceneFixture.Until, because the error arrives only after the command has run.
 */
using System.Net;
using System.Threading.Tasks;
using Core.UI.Scene.RegisterAccount;
using SharedCode.UI.Scene.RegisterAccount;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The checks of the create-company form, run when its button is tapped: each broken field
    /// shows its message and nothing is sent.
    /// </summary>
    public class RegisterAccountTests : IClassFixture<SceneFixture>
    {
        /// <summary>
        /// Each test gets a new instance, so this cloud's request list starts empty for every test.
        /// </summary>
        readonly FakeCloud _cloud = new FakeCloud();
        readonly RegisterAccountPresenter _presenter;
        readonly RegisterAccountForm _form;
        readonly RegisterAccountFields _fields;

        public RegisterAccountTests()
        {
            SceneFixture.Start(_cloud);
            // The presenter is taken from the page's BindingContext, so the tests drive the same
            // object the page binds to.
            _presenter = (RegisterAccountPresenter)new RegisterAccountPage(null).BindingContext;
            _form = _presenter.AccountForm;
            _fields = _presenter.Fields;
            _form.Email = "dan@site.com";
            _form.Company = "Builders";
            _form.Country = "Norway";
            _form.Username = "dan";
            // Both passwords are nine characters and equal, so they pass the length check and the
            // match check until a test changes one of them.
            _form.Password1 = _form.Password2 = "longpass1";
            _form.IsTermAndConditionAccepted = true;
        }

        void Register()
        {
            // If the button is disabled, the test fails here, so any error flag checked afterwards
            // comes from the checks the tap runs.
            Assert.True(_presenter.BottomButtonCommand.CanExecute(null));
            _presenter.BottomButtonCommand.Execute(null);
        }

        void AssertNothingSent()
        {
            Assert.Empty(_cloud.Requests);
        }

        [Fact]
        public void AMalformedEmailIsMarkedAndALongTopLevelDomainIsNot()
        {
            _form.Email = "dan@site";

            Register();

            Assert.True(_fields.IsEmailError);
            Assert.Equal("Please enter a valid email address.", _fields.EmailErrorText);
            Assert.False(_fields.IsCompanyError || _fields.IsCountryError || _fields.IsPasswordError);
            AssertNothingSent();

            _form.Email = "dan@site.info";
            // With the terms unticked, the run stops at the terms dialog instead of sending, and
            // DialogsDuring absorbs that dialog.
            _form.IsTermAndConditionAccepted = false;
            SceneFixture.DialogsDuring(Register);
            Assert.False(_fields.IsEmailError);
        }

        [Fact]
        public void ACompanyNameOrACompanyIdIsNeeded()
        {
            _form.Company = " ";

            Register();
            Assert.True(_fields.IsCompanyError);
            Assert.Equal("Please enter the company name or company ID.", _fields.CompanyErrorText);
            AssertNothingSent();

            // A company ID alone is enough. CheckCompanyAlreadyExist reruns the company check
            // directly, without tapping the button.
            _form.CompanyId = "C-7";
            _presenter.Interactor.CheckCompanyAlreadyExist();
            Assert.False(_fields.IsCompanyError);
        }

        [Fact]
        public void TheCountryMustBeOneOfTheList()
        {
            _form.Country = "Narnia";

            Register();

            Assert.True(_fields.IsCountryError);
            Assert.Equal("Please choose a country from the list.", _fields.CountryErrorText);
            AssertNothingSent();
        }

        [Fact]
        public void ThePasswordHasAtLeastEightCharacters()
        {
            // Seven characters, one below the minimum of eight.
            _form.Password1 = _form.Password2 = "pass7ch";

            Register();

            Assert.True(_fields.IsPasswordError);
            Assert.Equal("The new password must have at least 8 characters.", _fields.PasswordErrorText);
            AssertNothingSent();
        }

        [Fact]
        public void TheConfirmationMustMatchThePassword()
        {
            // This differs from Password1 only in its last digit, so only the confirmation field
            // is marked and the password itself stays valid.
            _form.Password2 = "longpass2";

            Register();

            Assert.True(_fields.IsConfirmPasswordError);
            Assert.Equal("The passwords do not match.", _fields.ConfirmPasswordErrorText);
            Assert.False(_fields.IsPasswordError);
            AssertNothingSent();
        }

        [Fact]
        public void OnlyANewUserIsAskedForAUsernameAndAConfirmation()
        {
            _form.Username = "";
            _form.Password2 = "";

            Register();
            Assert.True(_fields.IsUsernameError);
            Assert.Equal("Please enter a username.", _fields.UsernameErrorText);
            AssertNothingSent();

            // Once the new-user fields are hidden, the empty username and confirmation no longer
            // raise errors.
            _fields.IsNewUserFieldsVisible = false;
            _form.IsTermAndConditionAccepted = false;
            SceneFixture.DialogsDuring(Register);
            Assert.False(_fields.IsUsernameError || _fields.IsConfirmPasswordError);
        }

        /// <summary>
        /// The cloud refuses an e-mail in use: its field says so and no e-mail is said to be sent.
        /// </summary>
        [Fact]
        public async Task AnEmailInUseIsMarkedAndNoConfirmationFollows()
        {
            // Scripts the cloud's reply to the non-member signup request. The test expects this
            // reply to mark the e-mail field rather than lead to a confirmation.
            _cloud.Answers["/backend/api/identity/signup/user/non-member/"] = (HttpStatusCode.OK, "\"9\"");

            Register();

            await SceneFixture.Until(() => _fields.IsEmailError);
            Assert.Equal("This e-mail address is already in use.", _fields.EmailErrorText);
            // VerifyEmail stays null, so no confirmation step is set up.
            Assert.Null(_fields.VerifyEmail);
        }

        [Fact]
        public void TheTermsMustBeAccepted()
        {
            _form.IsTermAndConditionAccepted = false;

            var shown = SceneFixture.DialogsDuring(Register);

            Assert.Equal(new[] { "Please accept the terms and conditions." }, shown);
            // The terms dialog is the only complaint here; every field is valid, so no field flag
            // is raised.
            Assert.False(_fields.IsEmailError || _fields.IsCompanyError || _fields.IsCountryError || _fields.IsUsernameError || _fields.IsPasswordError || _fields.IsConfirmPasswordError);
            AssertNothingSent();
        }
    }
}
