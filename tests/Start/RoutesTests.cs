/*
 * Two tests start the app through AppHost and wait for the projects page before doing anything.
 * The first swaps a recording INavigationService into ServiceLocator while
 * ConfigureNavigationPages runs, puts the real service back, stores a project, section, sensor,
 * mix and threshold, then pushes every route through the real service with its arguments, noting
 * each faulted push or wrong page and going back after each. The second archives the guest
 * projects, signs in a company account, hands the push implementation a navigation action, sends
 * the shown notification's content intent and waits for that project's sections page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListSections;
using Core.UI.Scene.SR3Tutorials;
using Core.UI.Utility;
using Core.UI.ViewModels;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using Plugin.FirebasePushNotification;
using SharedCode.UI.Scene.BuySensor;
using SharedCode.UI.Scene.CompanySelection;
using SharedCode.UI.Scene.ListSections;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.MyProfile;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using Tests.SharedCode;
using Xamarin.Forms;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// Every route that ConfigureNavigationPages registers opens its page in the started app,
    /// with the kinds of values its callers pass; an opened push notification takes the route it
    /// names.
    /// </summary>
    public class RoutesTests : IClassFixture<SceneFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the shared services are set up again
        /// before each of them.
        /// </summary>
        public RoutesTests()
        {
            TestSetup.Services();
        }

        /// <summary>
        /// Takes the route table as ConfigureNavigationPages gives it.
        /// </summary>
        sealed class RouteTable : INavigationService
        {
            /// <summary>
            /// Keeps every Configure call in order, duplicates included; the test later keeps the
            /// last registration of each key.
            /// </summary>
            public readonly List<(string Key, Type Page)> Routes = new List<(string, Type)>();
            public void Configure(string pageKey, Type pageType) => Routes.Add((pageKey, pageType));
            /// <summary>
            /// Only Configure is expected while the table is captured; any other use throws
            /// NotSupportedException, which Run reports as a failed step.
            /// </summary>
            public string CurrentPageKey => throw new NotSupportedException();
            public Page SetRootPage(string rootPageKey) => throw new NotSupportedException();
            public Page GetRootPage() => throw new NotSupportedException();
            public Page GetCurrentPage() => throw new NotSupportedException();
            public Task GoBack() => throw new NotSupportedException();
            public Task NavigateAsync(string pageKey, params object[] parameters) => throw new NotSupportedException();
            public Task NavigateAsync(string pageKey, bool isAnimated, params object[] parameters) => throw new NotSupportedException();
            public Task NavigateModalAsync(string pageKey, params object[] parameters) => throw new NotSupportedException();
            public Task PushAsyncAsRoot(string rootPageKey, params object[] parameters) => throw new NotSupportedException();
        }

        [Fact]
        public void EveryRegisteredRouteOpensItsPage()
        {
            // Disposal at the end of the method finishes the activity, ends the main loop and
            // restores the services for later tests.
            using var app = new AppHost(termsAccepted: true, SensorType.SmartRock2);
            app.Until(() => AppHost.Top() is Core.UI.Scene.ListProjects.ListProjectsPage, "the projects page");

            // The real service is read before the swap so that it can be registered again once the
            // table is captured.
            var navigation = app.Run(() => ServiceLocator.GetService<INavigationService>());
            var table = new RouteTable();
            app.Run(() =>
            {
                // All three steps run in one main-thread step, so no other posted work can run
                // while the recording table is registered.
                ServiceLocator.RegisterService<INavigationService>(table);
                ConfigureNavigationPages.ConfigureNavigation();
                ServiceLocator.RegisterService<INavigationService>(navigation);
            });

            // What the callers keep in the store when they navigate.
            var dal = app.Run(() => DALServiceManager.UISingleton());
            var project = new Project { Name = "Harbour" };
            var section = new Section { Name = "Pier" };
            var sensor = new Sensor { Name = "S1", MacAddress = "CC:00:00:00:01:01" };
            var mix = new ConcreteMix { Name = "C30" };
            var threshold = new ParameterThreshold { Name = "Stripping" };
            // The && chain short-circuits: each later add runs only if every add before it
            // returned true.
            app.Run(() => dal.Add(project) && dal.AddSectionToProject(section, project) && dal.AddSensorToSection(sensor, section) && dal.Add(mix) && dal.Add(threshold));
            // Holds the page last opened for each key. The SRMixes, Thresholds, NewThreshold and
            // Image rows read it lazily, so the route they read must come earlier in the list.
            var opened = new Dictionary<string, Page>();

            // Each route with the values its callers pass (a route without a row is called
            // without any); a caller's own view model comes from the page of its route.
            var calls = new List<(string Key, Func<object[]> Args)>
            {
                ("ViewSensorData", () => new object[] { new ViewSensorDataRouter { DataStore = new ViewSensorDataInteractor { Sensor = sensor } } }),
                ("LoginWebLinks", () => new object[] { AppProperties.Instance().ForgotPasswordLink }),
                ("WebLink", () => new object[] { GTConstant.PrivacyPolicyWebLink }),
                ("Sections", () => new object[] { project.UUID }),
                ("OldSections", () => new object[] { project }),
                ("Sensors", () => new object[] { section }),
                ("SensorsScanning", () => new object[] { section }),
                ("SensorPouringTimeSelectionPage", () => new object[] { sensor, DateTimeOffset.UtcNow.AddHours(-13).ToUnixTimeSeconds() }),
                ("NewMaturityCalibration", () => new object[] { mix }),
                ("NewProject", () => new object[] { project }),
                ("NewSection", () => new object[] { project }),
                ("NewSection", () => new object[] { section }),
                ("NewSensor", () => new object[] { sensor }),
                ("SRMixes", () => new object[] { opened["NewSensor"].BindingContext, SRMixesPageOpenType.Selection }),
                ("Thresholds", () => new object[] { opened["NewSensor"].BindingContext, ThresholdsPageOpenType.Selection }),
                ("NewSensorScene", () => new object[] { new NewSensorRouter { DataStore = new NewSensorInteractor { Sensor = sensor, Section = section } } }),
                ("NewSensorScene", () => new object[] { new NewSensorRouter { DataStore = new NewSensorInteractor { MacAddress = "CC:00:00:00:01:02", Section = section } } }),
                ("NewThreshold", () => new object[] { threshold }),
                ("NewThreshold", () => new object[] { opened["Thresholds"].BindingContext, threshold }),
                ("Image", () => new object[] { opened["NewSection"].BindingContext }),
                ("QRCodeScanPage", () => new object[] { new ScanQRCodeRouter { DataStore = new ScanQRCodeInteractor { section = section } } }),
                ("SR3SwipeViewTutorials", () => new object[] { new NewSensorTutorialsRouter { DataStore = new TutorialsInteractor { PageKey = (int)Page1Tutorial.ScanSr3, Section = section } } }),
                ("MyProfilePage", () => new object[] { new MyProfileRouter { DataStore = new MyProfileInteractor() } }),
                ("CompanySelectionPage", () => new object[] { new CompanySelectionRouter { DataStore = new CompanySelectionInteractor { NavigatedFrom = "Master" } } }),
                ("BuySensorPage", () => new object[] { new BuySensorRouter { DataStore = new BuySensorInteractor() } }),
                ("ManageUsersPage", () => new object[] { new ManageUsersRouter { DataStore = new ManageUsersInteractor { NavigatedFrom = "Master" } } }),
            };
            // Routes without parameters go first, then the rows above in their order; the
            // splash screen, which starts the app over, goes last.
            var routes = table.Routes.GroupBy(r => r.Key).Select(g => g.Last()).ToList();
            // Example: a registered key with no row above, other than Splash, goes to the front
            // with an empty argument array.
            calls.InsertRange(0, routes.Where(r => r.Key != "Splash" && !calls.Any(c => c.Key == r.Key)).Select(r => (r.Key, (Func<object[]>)(() => new object[0]))));
            calls.Add(("Splash", () => new object[0]));
            // Both sides are compared as sorted distinct keys, so the rows called twice count
            // once. A row naming a key that was never registered makes this fail.
            Assert.Equal(routes.Select(r => r.Key).OrderBy(k => k), calls.Select(c => c.Key).Distinct().OrderBy(k => k));

            // Failures are collected so that every route is tried before the test fails.
            var failures = new List<string>();
            foreach (var (key, args) in calls)
            {
                // Single holds because the routes were grouped by key.
                var type = routes.Single(r => r.Key == key).Page;
                // The page on top of the stack that the service pushed it on, right after the push.
                var shown = app.Run(() =>
                {
                    // The arguments are built inside the main-thread step, so a row that reads the
                    // opened pages sees the ones stored by the earlier pushes.
                    var push = navigation.NavigateAsync(key, args());
                    // The task is not awaited; only a fault already set when NavigateAsync returns
                    // is reported here, as its innermost exception.
                    if (push.IsFaulted) return push.Exception.InnerException.GetBaseException().ToString();
                    // If the current page is not a NavigationPage, the cast throws and Run fails
                    // the whole test at once rather than recording a failure.
                    var top = ((NavigationPage)navigation.GetCurrentPage()).CurrentPage;
                    // The page is stored even when its type is wrong, so later rows still get a
                    // binding context.
                    opened[key] = top;
                    return top.GetType() == type ? null : key + " shows " + top.GetType().Name;
                });
                // What the page posted on appearing has run.
                System.Threading.Thread.Sleep(100);
                // The empty step returns only after everything posted before it has run.
                app.Run(() => { });
                if (shown != null) failures.Add(key + ": " + shown);
                // GoBack's task is not awaited; the next push runs in a later main-thread step.
                app.Run(() => navigation.GoBack());
            }
            Assert.Empty(failures);
        }

        [Fact]
        public void APushedNotificationOpenedOpensItsProjectsSections()
        {
            using var app = new AppHost(termsAccepted: true, SensorType.SmartRock2);
            app.Until(() => AppHost.Top() is Core.UI.Scene.ListProjects.ListProjectsPage, "the projects page");
            // Its company matches both the signed-in account and the company_uuid in the action.
            var project = new Project { Name = "Quay", CompanyUUID = "company-1" };
            app.Run(() =>
            {
                // The phone holds only the company's projects: the earlier tests' guest ones are
                // archived (the store stand-in runs a company filter on a guest's null company).
                var dal = DALServiceManager.UISingleton();
                // ToList takes the projects before any of them is archived. A null result archives
                // nothing.
                dal.GetActiveProjects()?.ToList().ForEach(guests => dal.Archive(guests));
                // The current account is copied into rather than replaced, so code holding
                // Account.Current sees the signed-in company user.
                Account.Current.CopyFrom(new Account(AccountType.Extended) { UUID = "owner-1", UserName = "owner", IsAnonymous = false, CompanyUUID = "company-1" });
                return dal.Add(project);
            });
            var notifications = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);

            // What the push service hands the app, then the user's tap on the notification shown.
            var action = "{\"name\": \"navigation\", \"company_uuid\": \"company-1\", \"details\": {\"page\": \"Sections\", \"uuid\": \"" + project.UUID + "\"}}";
            // The action names the Sections page and this project's UUID; title and body become
            // the shown notification's text.
            app.Run(() => ((FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current).ReceiveNotification(new Dictionary<string, object> { ["title"] = "Quay", ["body"] = "New readings", ["action"] = action }));
            // The newest active notification is taken; if none is shown, Last throws and the step
            // fails.
            var shown = app.Run(() => notifications.GetActiveNotifications().Last());
            // Sending the content intent is what tapping the notification does.
            app.Run(() => shown.Notification.ContentIntent.Send());

            app.Until(() => AppHost.Top() is ListSectionsPage, "the project's sections");
            // The sections page must belong to the project the action named, not just be any
            // sections page.
            Assert.Equal(project.UUID, app.Run(() => ((ListSectionsPresenter)AppHost.Top().BindingContext).DataStore.Project.UUID));
        }
    }
}
