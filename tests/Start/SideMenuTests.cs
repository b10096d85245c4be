/*
 * Tests drive a guest's side menu, with StartOnTheMainPage bringing the app to the projects page
 * with no dialogs open and Back closing dialogs before pressing the back button. The first two
 * tests open the menu by setting IsPresented, tap rows by title and wait for each expected page
 * type or confirm dialog before going back. The hub test overrides the device model and signs in,
 * then drives the hub view model and watches for an ongoing notification, undoing both static
 * changes in finally. The last two tests build pages directly under SceneFixture without starting
 * the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Core.Authentication.Model;
using Core.UI.Scene.ListProjects;
using Core.UI.SyncTasks;
using Core.UI.Views;
using Core.UI.Views.Tutorials;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using SharedCode.UI.Scene.About;
using SharedCode.UI.Scene.CompanySelection;
using SharedCode.UI.Scene.ListSRMixes;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.Settings;
using Tests.SharedCode;
using Xamarin.Forms;
using Xunit;
using ArchivedProjectsPage = SharedCode.UI.Scene.ArchivedProjects.ArchivedProjectsPage;

namespace Tests.Start
{
    /// <summary>
    /// The side menu of a guest on the main page: each item opens its page (or its dialog), and
    /// the pages of Help and About open what they list; what Settings and About's maintenance
    /// menu change.
    /// </summary>
    public class SideMenuTests : IClassFixture<SceneFixture>
    {
        /// <summary>
        /// A new instance per test sets the services up again before each.
        /// </summary>
        public SideMenuTests()
        {
            TestSetup.Services();
        }

        static AppHost StartOnTheMainPage()
        {
            // Started disposes the app if any step throws, so a failed start leaves no main looper
            // behind.
            return new AppHost(termsAccepted: true, SensorType.SmartRock2).Started(app =>
            {
                app.Until(() => AppHost.Top() is ListProjectsPage, "the projects page");
                // The projects page shows its title in its own bar.
                Assert.Contains(StringService.GetLocalizedString("active_projects_title"), app.Run(() => AppHost.Visible(AppHost.Top()).OfType<Label>().Select(l => l.Text).ToList()));
                // Closing every open dialog lets each test begin without one; ToList copies the
                // list first in case Close changes it.
                app.Run(() => UserDialogs.Open.ToList().ForEach(d => d.Close()));
            });
        }

        static void Back(AppHost app)
        {
            app.Run(() => UserDialogs.Open.ToList().ForEach(d => d.Close()));
            // The back press goes to the current activity, as the hardware button would.
            app.Run(() => ActivityThread.CurrentActivity.OnBackPressed());
        }

        [Fact]
        public void EachItemOpensItsPageOrDialog()
        {
            // null: the item asks in a dialog.
            var expected = new (string Key, Type Page)[]
            {
                ("all_company", typeof(CompanySelectionPage)),
                ("side_bar_find_sensors", typeof(ScanBLESensorsPage)),
                ("all_archived_project", typeof(ArchivedProjectsPage)),
                ("side_bar_mix", typeof(ListSRMixesPage)),
                ("side_bar_parameterthreshold", typeof(ListThresholdsPage)),
                ("all_settings", typeof(SettingsPage)),
                ("referral_title", null),
                ("all_help", typeof(TutorialsListView)),
                ("all_contact_us", null),
                ("all_about", typeof(AboutPage)),
            };
            using var app = StartOnTheMainPage();
            var items = app.Run(() => MainPage.mainPage.masterPage.vm.AllItems.Select(i => i.Title).ToList());
            Assert.Equal(expected.Select(e => StringService.GetLocalizedString(e.Key)), items);

            foreach (var (key, page) in expected)
            {
                var title = StringService.GetLocalizedString(key);
                // With the menu presented, Top returns the menu page, which TapRow then searches
                // for the row.
                app.Run(() => MainPage.mainPage.IsPresented = true);
                app.Until(() => AppHost.Top() is MasterPage, "the side menu");
                app.Run(() => AppHost.TapRow(title));
                if (page != null)
                {
                    app.Until(() => AppHost.Top()?.GetType() == page, title + " opening " + page.Name);
                    Back(app);
                }
                else
                {
                    // Items with no page must show a dialog of kind "confirm"; closing it returns
                    // to the projects page.
                    app.Until(() => UserDialogs.Open.Any(d => d.Kind == "confirm"), title + " asking");
                    app.Run(() => UserDialogs.Open.ToList().ForEach(d => d.Close()));
                }
                // Each round ends on the projects page so that the next one starts from the same
                // place.
                app.Until(() => AppHost.Top() is ListProjectsPage, "the projects page after " + title);
            }
        }

        [Fact]
        public void HelpOpensEachTutorialAndAboutItsLegalPages()
        {
            using var app = StartOnTheMainPage();
            app.Run(() => MainPage.mainPage.IsPresented = true);
            app.Run(() => AppHost.TapRow(StringService.GetLocalizedString("all_help")));
            app.Until(() => AppHost.Top() is TutorialsListView, "the help page");
            var tutorials = app.Run(() => ((TutorialsListView)AppHost.Top()).ViewModel.AllItems.Select(i => i.Title).ToList());
            Assert.NotEmpty(tutorials);
            foreach (var tutorial in tutorials)
            {
                app.Run(() => AppHost.TapRow(tutorial));
                // A tutorial may open either swipe view.
                app.Until(() => AppHost.Top() is TutorialSwipeView || AppHost.Top() is WalkThroughSwipeView, tutorial + " opening");
                Back(app);
                app.Until(() => AppHost.Top() is TutorialsListView, "the help page after " + tutorial);
            }
            // This leaves the help page, so the About part starts from the projects page.
            Back(app);

            app.Run(() => MainPage.mainPage.IsPresented = true);
            app.Run(() => AppHost.TapRow(StringService.GetLocalizedString("all_about")));
            app.Until(() => AppHost.Top() is AboutPage, "the about page");
            // Tap finds the button or label with this text and sends its click or its tap
            // gestures.
            app.Run(() => AppHost.Tap(StringService.GetLocalizedString("all_legal_info")));
            app.Until(() => AppHost.Top() is LegalInfo, "the legal information");
            Back(app);
            app.Until(() => AppHost.Top() is AboutPage, "the about page after the legal information");
            app.Run(() => AppHost.Tap(StringService.GetLocalizedString("privacy_policy_text")));
            app.Until(() => AppHost.Top() is WebLinkPage page && ((WebLinkPage)page).viewModel.WebLink == GTConstant.PrivacyPolicyWebLink, "the privacy policy");
        }

        [Fact]
        public void SmartHubSwitchedOnRunsTheHubInTheForegroundAndOffStopsIt()
        {
            using var app = StartOnTheMainPage();
            // A SmartHub tablet, signed in.
            DeviceManager.FuncGetModel = key => "SM-T227U";
            try
            {
                app.Run(() => Account.Current.CopyFrom(new Account(AccountType.Extended) { UUID = "hub-1", UserName = "hub", IsAnonymous = false }));
                var notifications = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
                // The hub counts as shown while an ongoing notification is active.
                bool HubShown() => notifications.GetActiveNotifications().Any(n => n.Notification.Flags.HasFlag(NotificationFlags.OngoingEvent));
                // Only the page's view model is used; the page itself is never pushed.
                var hub = app.Run(() => new SmartHubPage().ViewModel);

                // The switch asks with the location disclosure first; its Accept turns the hub on.
                app.Run(() => hub.AcceptPopupCommand.Execute(null));
                app.Until(() => SyncHubTaskManager.IsForegroundServiceStarted && HubShown(), "the hub service in the foreground");

                app.Run(() => hub.IsSmartHubEnabled = false);
                app.Until(() => !HubShown(), "the hub service stopped");
            }
            finally
            {
                DeviceManager.FuncGetModel = null;
                // The saved setting is cleared so that later tests start with the hub off.
                AppProperties.Instance().IsSmartHubEnabled = false;
            }
        }

        [Fact]
        public void ImperialUnitsInSettingsShowTemperaturesInFahrenheit()
        {
            SceneFixture.Start();
            var page = new SettingsPage();
            // The page appears as it would when shown, before a field is changed.
            page.SendAppearing();

            // Index 1 is the imperial unit, as the next assertion checks.
            page.Presenter.Fields.SelectedUnitIndex = 1;

            Assert.Equal(UnitType.Imperial, AppSettingValues.GetUnit());
            var sensor = new Core.DAL.DBModel.Sensor();
            sensor.SetTemperatures(new List<float> { 20f });
            // 20 °C gives 20 × 9 / 5 + 32 = 68 °F, compared to one decimal place.
            Assert.Equal(68f, sensor.LocalTemperaturesData.Single(), 1);
        }

        [Fact]
        public void AboutsMaintenanceMenuSwitchesTheServerEnvironment()
        {
            SceneFixture.Start();
            SceneFixture.Navigation();
            // The presenter is the page's binding context; its interactor runs the restart.
            var about = (Core.UI.Scene.About.AboutPagePresenter)new AboutPage().BindingContext;

            // What the menu's "Restart with environment T" item runs (the menu itself, opened by
            // a double tap on the version, waits here on a head an earlier test started).
            about.Interactor.RestartAppWithEnvironment("T");

            Assert.Equal("T", AppProperties.Instance().Environment);
            // The server URL follows the environment that was just saved.
            Assert.Equal("https://test-cloud.example/", PropertyGenerator.GetServerURL());
        }
    }
}
