/*
 * Drives a fresh install's first start end to end, pairing each action sent through app.Run with
 * an app.Until check on the top page: terms, sensor-type choice, projects page, then the side
 * menu, login and back as a guest.
 */
using System.Linq;
using Core.UI.Scene.ListProjects;
using Core.UI.Views;
using Core.UI.Views.Tutorials;
using Core.Utility;
using SharedCode.UI.Scene.LoginAccount;
using SharedCode.UI.Scene.SelectSensorType;
using Tests.SharedCode;
using Xamarin.Forms;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The first start of a fresh install, as the launcher drives it.
    /// </summary>
    public class StartTests : IClassFixture<SceneFixture>
    {
        public StartTests()
        {
            // xUnit builds a new instance per test, so each test gets its own data folder and
            // in-memory storage.
            TestSetup.Services();
        }

        [Fact]
        public void FirstStartGoesThroughTermsAndSensorTypeToTheMainPageWhoseMenuOpensTheLoginPage()
        {
            using var app = new AppHost(termsAccepted: false, SensorType.Unknown);

            var accept = StringService.GetLocalizedString("tnc_accept");
            // Requires the accept button itself to be visible, not just the page, because the next
            // step taps by that text.
            app.Until(() => AppHost.Top() is WalkThroughSwipeView && AppHost.Visible(AppHost.Top()).OfType<Button>().Any(b => b.Text == accept), "the welcome page with its terms");
            app.Run(() => AppHost.Tap(accept));
            app.Until(() => AppHost.Top() is SelectSensorTypePage, "the sensor type choice");
            app.Run(() => AppHost.Tap("SmartRock™ 2"));
            app.Until(() => AppHost.Top() is ListProjectsPage, "the projects page");
            // The stored sensor type is compared as an int, so the enum is cast.
            Assert.Equal((int)SensorType.SmartRock2, app.Run(() => Core.Utility.Properties.AppProperties.Instance().SensorType));

            // Sets IsPresented directly to open the side menu.
            app.Run(() => MainPage.mainPage.IsPresented = true);
            app.Until(() => AppHost.Top() is MasterPage, "the side menu");
            app.Run(() => AppHost.Tap(StringService.GetLocalizedString("side_bar_login")));
            app.Until(() => AppHost.Top() is LoginAccountPage, "the login page");

            app.Run(() => AppHost.Tap(StringService.GetLocalizedString("login_continue_as_guest")));
            app.Until(() => AppHost.Top() is ListProjectsPage, "the projects page after continuing as guest");
        }
    }
}
