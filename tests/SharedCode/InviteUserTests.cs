/*
 * Drives the invite-user scene through its page and presenter against an in-test FakeCloud,
 * checking how the invite endpoint's answer to an e-mail sets the notification, the new-user flags
 * and whether the bottom button can send. Open builds the page, waits until the roles were
 * requested, then clears the recorded requests, so each test sees only its own. LeaveEmailField
 * sets the canned answer before the check runs. Answers are JSON strings of a number: "0" and "1"
 * lead to a role choice, "4" gives access at once.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Core.DAL.DBModel;
using SharedCode.UI.Scene.InviteUser;
using SharedCode.UI.Scene.RoleDefinitions;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The invitation form of a project: the address is checked with the cloud when the e-mail
    /// field is left, and only an address new to the company opens the role choice.
    /// </summary>
    public class InviteUserTests : IClassFixture<SceneFixture>
    {
        const string InvitePath = "/backend/api/platform/invite-user/";
        readonly FakeCloud _cloud = new FakeCloud();
        readonly Project _project = new Project { Name = "Harbour" };
        InviteUserPage _page;
        InviteUserPresenter _presenter;

        public InviteUserTests()
        {
            SceneFixture.Start(_cloud);
        }

        /// <summary>
        /// Opens the form as the project's user list does and waits for its appearing (which
        /// loads the roles, then watches the form).
        /// </summary>
        async Task Open()
        {
            var page = _page = new InviteUserPage(new InviteUserRouter { DataStore = new InviteUserInteractor { Project = _project, NavigatedFrom = "ManageUsers" } });
            _presenter = page.Presenter;
            page.SendAppearing();
            // The roles request is sent during appearing; the delay lets its answer be applied
            // before the requests are cleared, so that later assertions count only the invite
            // requests.
            await SceneFixture.Until(() => _cloud.Requests.Any(r => r.Path.EndsWith("/get-roles/")));
            await Task.Delay(200);
            _cloud.Requests.Clear();
        }

        async Task LeaveEmailField(string email, string answer = null)
        {
            // The answer must be in place before CheckForExistingEmail sends; without an answer no
            // request is expected (a malformed address), so nothing is awaited.
            _cloud.Answers[InvitePath] = (HttpStatusCode.OK, answer);
            _presenter.FormFields.Email = email;
            _presenter.CheckForExistingEmail();
            if (answer != null)
            {
                await SceneFixture.Until(() => _cloud.Requests.Any(r => r.Path == InvitePath));
                // Seeing the request is not enough: the short delay lets the presenter apply the
                // answer before the test reads its state.
                await Task.Delay(200);
            }
        }

        /// <summary>
        /// The same CanExecute that enables the page's bottom button.
        /// </summary>
        bool CanSend => _presenter.BottomButtonCommand.CanExecute(null);

        [Fact]
        public async Task AMalformedAddressIsRefusedWithoutAsking()
        {
            await Open();

            await LeaveEmailField("ann@site");

            Assert.Equal("Please enter a valid email address.", _presenter.NotificationText);
            Assert.Equal("#D32F2F", _presenter.NotificationTextColor);
            Assert.True(_presenter.IsNotificationLabelVisible);
            Assert.False(_presenter.NewUser);
            // The malformed address is rejected locally, before any request reaches the cloud.
            Assert.Empty(_cloud.Requests);
        }

        [Fact]
        public async Task APersonNewToTheCompanyNeedsARole()
        {
            await Open();

            await LeaveEmailField(" ann@site.test ", "\"1\"");

            var request = Assert.Single(_cloud.Requests, r => r.Path == InvitePath).Body;
            Assert.Contains("ann@site.test\"", request);
            Assert.Contains(_project.UUID, request);
            Assert.True(_presenter.NewUser_NewProjectUser);
            Assert.False(_presenter.IsNotificationLabelVisible);
            // An address new to the company cannot be sent until a role is chosen.
            Assert.False(CanSend);

            _presenter.FormFields.RoleSelected = "admin";

            Assert.True(CanSend);
        }

        /// <summary>
        /// The role is picked in the role list, which covers the form: back on the form, it can be sent.
        /// </summary>
        [Fact]
        public async Task ARolePickedInTheRoleListEnablesSending()
        {
            await Open();
            await LeaveEmailField("ann@site.test", "\"0\"");

            _presenter.Interactor.PickRole();
            // Disappearing then appearing follows the form being covered by the role list and
            // shown again; the picked role is on the form only after SendAppearing.
            _page.SendDisappearing();
            var roles = Assert.IsType<RoleDefinitionsPage>(_page.Navigation.NavigationStack.Last());
            roles.Presenter.RoleSelectedCommand.Execute(new RoleDefinitionsFields { RoleName = "member" });
            _page.SendAppearing();

            Assert.Equal("member", _presenter.FormFields.RoleSelected);
            Assert.True(CanSend);
        }

        [Fact]
        public async Task AMemberOfTheCompanyIsGivenTheProjectAtOnce()
        {
            await Open();

            await LeaveEmailField("bob@site.test", "\"4\"");

            Assert.Equal("The user already belongs to the company and has been given access to the project.", _presenter.NotificationText);
            Assert.Equal("#388E3C", _presenter.NotificationTextColor);
            Assert.False(_presenter.NewUser);
            Assert.False(CanSend);
        }

        [Fact]
        public async Task AChangedAddressMustBeCheckedAgain()
        {
            await Open();
            await LeaveEmailField("ann@site.test", "\"0\"");
            _presenter.FormFields.RoleSelected = "admin";
            Assert.True(CanSend);

            // Editing the address without a new check resets the new-user state, so the earlier
            // role no longer enables sending.
            _presenter.FormFields.Email = "anne@site.test";

            Assert.False(_presenter.NewUser);
            Assert.False(CanSend);
        }
    }
}
