/*
 * Runs the app's cloud features end to end against a separate HTTP server process.
 * CloudServerProcess finds the server build next to the test output, picks a free loopback port,
 * and starts the server under dotnet with a state file in its own temp folder. It then waits until
 * the port accepts connections, and State rereads that file so tests can check what the server
 * saved. CloudServerTests shares one process per class through xUnit fixtures and points the app's
 * "Dynamic" environment at it in UseServer. Each test drives the app's scenes, task managers and
 * DAL stores, then checks the local store, the messages shown or the server's saved state. Tests
 * that change seed accounts (a role, a password, a deletion, a new membership) start a private
 * process, so the shared seed data stays as the other tests expect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.FeedbackForm;
using Core.UI.Scene.RegisterAccount;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Properties;
using Core.Utility.Services;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using SharedCode.UI.Scene.ChangePassword;
using SharedCode.UI.Scene.CompanySelection;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.FeedbackForm;
using SharedCode.UI.Scene.ListProducerMixes;
using SharedCode.UI.Scene.LoginAccount;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.RegisterAccount;
using SharedCode.UI.Scene.MyProfile;
using SharedCode.UI.SyncTasks;
using SharedCode.Utility.Services;
using Tests.SharedCode;
using Xamarin.Forms;
using Xunit;

namespace Tests.Cloud
{
    /// <summary>
    /// The cloud server stand-in (stubs/CloudServer, built beside the tests) as a process of its own
    /// on a free port, with its seed users and a state file of its own.
    /// </summary>
    public sealed class CloudServerProcess : IDisposable
    {
        /// <summary>
        /// The dotnet child process; Dispose kills it together with anything it started.
        /// </summary>
        readonly Process _process;
        /// <summary>
        /// The GUID gives each instance its own folder, so two processes never write the same state
        /// file; Dispose deletes the folder.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "apptests-cloud-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Base address with a trailing slash, as given to the app; the server receives it with the
        /// slash trimmed.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// Blocks until the server accepts a TCP connection, and fails if the server exits first or
        /// 30 seconds pass.
        /// </summary>
        public CloudServerProcess()
        {
            // tests/bin/CONFIG/TFM/ → stubs/CloudServer/bin/CONFIG/TFM/CloudServer.dll
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Four parents up from the output folder (tests/bin/CONFIG/TFM) is the folder that
            // holds both tests and stubs.
            var root = output.Parent.Parent.Parent.Parent.FullName;
            // Reuses the test build's configuration and target-framework folder names, so the
            // server build is looked up with the same settings.
            var dll = Path.Combine(root, "stubs", "CloudServer", "bin", output.Parent.Name, output.Name, "CloudServer.dll");
            Assert.True(File.Exists(dll), "build stubs/CloudServer first: " + dll + " is missing");

            // Port 0 lets the OS choose a free port; the listener is stopped again so the server
            // can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            Directory.CreateDirectory(_folder);
            // Output and error are redirected and then drained by the empty handlers with
            // BeginOutputReadLine and BeginErrorReadLine, so the child never blocks on a full
            // pipe.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            // ArgumentList passes each item as its own argument, so a temp path with spaces stays
            // one argument.
            foreach (var arg in new[] { dll, "--urls", Url.TrimEnd('/'), "--data", Path.Combine(_folder, "state.json") })
            {
                start.ArgumentList.Add(arg);
            }
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            // A refused connection waits 100 ms and retries. The exception filter stops matching
            // at 30000 ms waited or once the process has exited, and the SocketException then
            // escapes the constructor, failing the test rather than hanging.
            for (var waited = 0; ; waited += 100)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        break;
                    }
                }
                catch (SocketException) when (waited < 30000 && !_process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// What the server keeps, as it saved it after the last change.
        /// </summary>
        public JObject State => JObject.Parse(File.ReadAllText(Path.Combine(_folder, "state.json")));

        /// <summary>
        /// Kills the whole process tree and waits for it, so the state file is no longer in use
        /// when the folder is deleted recursively.
        /// </summary>
        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
            _process.Dispose();
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// The jobs that need the cloud, through the app's own classes (its scenes, its tasks, its
    /// cloud manager, its HTTP handler and its DAL) against the server stand-in, reached as the
    /// app reaches any server of its "Dynamic" environment.
    /// </summary>
    public class CloudServerTests : IClassFixture<SceneFixture>, IClassFixture<CloudServerProcess>
    {
        /// <summary>
        /// The class-wide process from the fixture. Tests that start their own process only point
        /// the app at it for their own run.
        /// </summary>
        readonly CloudServerProcess _server;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts pointed back at the
        /// shared server, even after an earlier test used a private one.
        /// </summary>
        public CloudServerTests(CloudServerProcess server)
        {
            SceneFixture.Start();
            UseServer(_server = server);
        }

        /// <summary>
        /// The environment and base URL are set before the logout and UpdateHttpClientServices, so
        /// the rebuilt HTTP clients use this server and the registered handler factory.
        /// </summary>
        static void UseServer(CloudServerProcess server)
        {
            AppProperties.Instance().Environment = "Dynamic";
            AppProperties.Instance().DynamicApiBaseUrl = server.Url;
            Encryptor.FuncMD5Encrypt = new EncryptionDelegator().MD5Encrypt;
            ServiceLocator.RegisterService<IHttpMessageHandlerFactory>(new HttpMessageHandlerFactory());
            CloudServiceManager.Current.LogoutEverythingAsync();
            CloudServiceManager.Current.UpdateHttpClientServices();
        }

        /// <summary>
        /// Logs in through the app's login task with an extended account; a wrong password surfaces
        /// as InvalidTokenException, as the password test shows. The cast with as yields null if
        /// the result is not an Account.
        /// </summary>
        static async Task<Account> LogIn(string userName, string password)
        {
            return await LoginTaskManager.Login(new Account(AccountType.Extended) { UserName = userName, Password = password }, false) as Account;
        }

        /// <summary>
        /// Finds the seed user with this UserName in the saved Users array. Returns null when none
        /// matches, which the deletion test relies on, and throws if two match.
        /// </summary>
        static JObject User(JObject state, string userName)
        {
            return (JObject)state["Users"].SingleOrDefault(u => (string)u["UserName"] == userName);
        }

        [Fact]
        public async Task ProjectPushedFromOneStoreIsPulledIntoAFreshStoreOfTheSameUser()
        {
            // Two stores, as on two phones: the app keeps one per environment file.
            var first = new DALServiceManager("T");
            // Two stores under different keys stand for two phones: the second store starts
            // without anything the first one adds.
            var second = new DALServiceManager("D");
            await LogIn("bob", "bob-pass");
            // The random six-hex-digit suffix keeps names unique on the shared server across tests
            // and runs.
            var project = new Project { Name = "Pier " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Assert.True(first.Add(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(first));

            // Logging out between the syncs means the second store can only get the project from
            // the server.
            CloudServiceManager.Current.LogoutEverythingAsync();
            // Proves the project is absent from the second store before it syncs.
            Assert.Null(second.GetProjectByUUID(project.UUID));
            await LogIn("bob", "bob-pass");
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(second));

            var pulled = second.GetProjectByUUID(project.UUID);
            Assert.NotNull(pulled);
            Assert.Equal(project.Name, pulled.Name);
            // The pulled project carries the logged-in user's company UUID, which the first store
            // never set.
            Assert.Equal(Account.Current.CompanyUUID, pulled.CompanyUUID);
            // The edit time survives the round trip unchanged, so neither side sees the project as
            // newer.
            Assert.Equal(project.EditedAt, pulled.EditedAt);
        }

        [Fact]
        public async Task ArchiveSyncedFromOnePhoneStaysArchivedThereAndReachesAnother()
        {
            var first = new DALServiceManager("T");
            var second = new DALServiceManager("D");
            await LogIn("alice", "alice-pass");
            var project = new Project { Name = "Tower " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Assert.True(first.Add(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(first));

            // Edit times are in seconds: the archive comes a second after the synced creation.
            await Task.Delay(1100);
            // Because of the delay, the archive's edit time is later than the synced creation, so
            // the server takes it as the newer version.
            Assert.True(first.Archive(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(first));
            // The sync's answer must not undo the archive in the store that sent it.
            Assert.True(first.GetProjectByUUID(project.UUID).IsArchived);

            CloudServiceManager.Current.LogoutEverythingAsync();
            // Another seed account then syncs the empty second store and must receive the project
            // already archived.
            await LogIn("bob", "bob-pass");
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(second));
            Assert.True(second.GetProjectByUUID(project.UUID).IsArchived);
        }

        [Fact]
        public async Task SharedProjectImportedByAGuestIsListedReadOnlyAndStaysSoAfterASync()
        {
            await LogIn("alice", "alice-pass");
            var owner = new DALServiceManager("T");
            var project = new Project { Name = "Bridge " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Assert.True(owner.Add(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(owner));

            CloudServiceManager.Current.LogoutEverythingAsync();
            // After logout the account is anonymous, so the import below happens as a guest.
            Assert.True(Account.Current.IsAnonymous);
            // Imports the shared project by UUID; the full sync after it must keep that project
            // rather than drop it.
            Assert.True(await CloudServiceManager.Current.SyncWithProjectUUIDAsync(project.UUID));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync());

            // The default store is the one the guest's sync used.
            var listed = new DALServiceManager().GetActiveProjects().Single(p => p.UUID == project.UUID);
            Assert.True(listed.IsReadOnly);
            // The guest's copy is read-only and carries no company UUID.
            Assert.True(string.IsNullOrEmpty(listed.CompanyUUID));
        }

        [Fact]
        public async Task SharedMixImportedByAGuestIsListedAndStaysSoAfterASync()
        {
            await LogIn("alice", "alice-pass");
            var owner = new DALServiceManager("T");
            var mix = new ConcreteMix { Name = "Slab " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Assert.True(owner.Add(mix));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(owner));

            CloudServiceManager.Current.LogoutEverythingAsync();
            // Same flow as the project share, but imported by mix UUID.
            Assert.True(await CloudServiceManager.Current.SyncWithMixUUIDAsync(mix.UUID));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync());

            // The mix must still be listed after the guest's full sync.
            Assert.Contains(new DALServiceManager().GetActiveMixesResult().ToList(), m => m.UUID == mix.UUID);
        }

        [Fact]
        public async Task PushTokenKnownBeforeTheAppSubscribesIsSavedForTheDeviceSync()
        {
            // On the app's main thread: the push service registers at the process start
            // (ApplicationManager), and later the splash subscribes, as on every start.
            Looper main = null;
            // A looper thread acts as the app's main thread. ready makes the test wait until main
            // is set before handlers are built on it.
            using (var ready = new ManualResetEventSlim())
            {
                new Thread(() =>
                {
                    Looper.Prepare();
                    main = Looper.MyLooper();
                    ready.Set();
                    Looper.Loop();
                }) { IsBackground = true }.Start();
                ready.Wait();
            }
            var handler = new Handler(main);
            // Registration is posted first, so the token can arrive before the subscription runs.
            // The handler keeps the two posts in this order.
            handler.Post(() => CrossFirebasePushNotification.Current.RegisterForPushNotifications());
            handler.Post(() =>
            {
                // Clearing the stored token and Inited makes the subscription run as on a fresh
                // start, not skip as already done.
                DeviceProperties.Instance().DeviceToken = null;
                ServiceLocator.RegisterService<IPushNotification>(new PushNotification());
                ServiceLocator.RegisterService<IDevicePermission>(new DevicePermission());
                PushNotificationCenter.Inited = false;
                PushNotificationCenter.SubscribeAllAsync();
            });

            // Polls every 50 ms for up to 10 seconds until the subscription has saved a token.
            for (var waited = 0; PushNotificationCenter.GetDeviceToken() == null && waited < 10000; waited += 50)
            {
                await Task.Delay(50);
            }
            // Ends the looper thread's loop before asserting.
            main.Quit();
            // The saved token must be exactly the one the push plugin received.
            Assert.NotNull(CrossFirebasePushNotification.Current.Token);
            Assert.Equal(CrossFirebasePushNotification.Current.Token, PushNotificationCenter.GetDeviceToken());
        }

        /// <summary>
        /// The producers' mixes open on a store without producers, then fetch the producers with
        /// their mixes and the company's approved ones: only an unapproved mix is left to request.
        /// </summary>
        [Fact]
        public async Task ProducersMixesShowWhichOnesTheCompanyMayAlreadyUse()
        {
            await LogIn("alice", "alice-pass");

            // The interactor reaches the store through the router's DataStore. The presenter
            // starts loading on construction, with no extra call from the test.
            var presenter = new ListProducerMixesPresenter(new ListProducerMixesRouter { DataStore = new ListProducerMixesInteractor() });
            // The list becomes visible only after the producers and their mixes have been fetched.
            await SceneFixture.Until(() => presenter.IsListVisible);

            var group = Assert.Single(presenter.ProducerMixes);
            Assert.Equal("Demo Ready-Mix", group.Producer);
            // The seed data has one producer with two mixes; sorted by title, the first is not yet
            // approved and the second is.
            Assert.Equal(new[] { ("25 MPa slab", false), ("32 MPa structural", true) },
                group.Select(mix => (mix.Title, mix.IsApproved)).OrderBy(mix => mix.Title));
        }

        [Fact]
        public async Task SensorPhotoUploadedToTheStorageStandInIsReadFromItsLink()
        {
            // Needs azurite's blob service on this machine (.ci/run starts it).
            var dal = new DALServiceManager("Production");
            // A fresh GUID's 16 bytes are the image, so the downloaded bytes can only match this
            // upload.
            var bytes = Guid.NewGuid().ToByteArray();
            var project = new Project { Name = "Photos" };
            var section = new Section { Name = "Deck" };
            var sensor = new Sensor { Name = "Photo", Image = new LocalImage { ImageBytes = bytes } };
            // The && chain stops at the first failed add, so a later add never runs on a missing
            // parent.
            Assert.True(dal.Add(project) && dal.AddSectionToProject(section, project) && dal.AddSensorToSection(sensor, section));

            // Uploads the local image; on success the sensor's stored ImageLink names the uploaded
            // blob.
            await AzureImageUpladingTaskManager.UploadImage(sensor.Image);

            var link = dal.GetSensorByUUID(sensor.UUID).ImageLink;
            // The blob name begins with the sensor's UUID.
            Assert.StartsWith(sensor.UUID, link);
            using (var client = new System.Net.Http.HttpClient())
            {
                // GetAzureImageURI turns the stored link into a full URL; reading it back must
                // give the same bytes.
                Assert.Equal(bytes, await client.GetByteArrayAsync(PropertyGenerator.GetAzureImageURI(link)));
            }
        }

        [Fact]
        public async Task SectionPhotoWhoseUploadIsRefusedStaysOnThePhoneThroughAnotherWrite()
        {
            var dal = new DALServiceManager("Production");
            var project = new Project { Name = "Refused" };
            var section = new Section { Name = "Deck", Image = new LocalImage { ImageBytes = Guid.NewGuid().ToByteArray() } };
            Assert.True(dal.Add(project) && dal.AddSectionToProject(section, project));
            // No storage listens on the host of this address.
            AppProperties.Instance().DynamicApiBaseUrl = "http://127.0.0.2:1/";
            // The finally restores the shared server's address even if an assertion below fails.
            try
            {
                // Not awaited yet, so the test can act while the upload is still running.
                var upload = AzureImageUpladingTaskManager.UploadImage(section.Image);
                // While the upload holds its write, a write of another thread (a sync) commits.
                await SceneFixture.Until(() => section.ImageLink != null);
                // Task.Run makes the second write come from another thread with a separate store
                // object, as a sync would.
                Assert.True(await Task.Run(() => new DALServiceManager("Production").Add(new Project { Name = "Synced meanwhile" })));
                await upload;
            }
            finally
            {
                AppProperties.Instance().DynamicApiBaseUrl = _server.Url;
            }

            var stored = dal.GetSectionByUUID(section.UUID);
            // After the refused upload the stored section has no link and still keeps its image
            // bytes, so the photo can be uploaded later.
            Assert.Null(stored.ImageLink);
            Assert.NotNull(stored.Image?.ImageBytes);
        }

        [Fact]
        public async Task AIPouringIndexIsWhereTheReadingsStartToRiseAfterAFlatStart()
        {
            // 12 h of 15-minute readings: 20 degrees until reading 15, then 0.5 degrees more each.
            var data = Enumerable.Range(0, 49).Select(i => i <= 15 ? 20f : 20f + 0.5f * (i - 15)).ToList();

            // Every second reading goes out; the service answers 7 (the last flat one sent).
            Assert.Equal(14, await AIDetectPourtingTimeTaskManager.GetPouringIndex(data, 2));
            // A series that never rises gives index 0.
            Assert.Equal(0, await AIDetectPourtingTimeTaskManager.GetPouringIndex(data.Select(v => 20f).ToList(), 2));

            // An hourly sensor (its task reads the Production store) sends every reading, and the
            // pour time found is proposed.
            var sensor = new Sensor { Name = "hourly", MacAddress = "CC:00:00:00:0A:01", LogInterval = 60, StartTimeAt = 1700000000 };
            // 25 hourly readings: 20 degrees through reading 8, then one degree more per reading
            // (reading 9 is 21, reading 24 is 36).
            sensor.SetTemperatures(Enumerable.Range(0, 25).Select(i => i <= 8 ? 20f : 20f + i - 8).ToList());
            // The AI task reads the sensor back from the Production store, so it must be saved
            // there first.
            Assert.True(new DALServiceManager("Production").Update(sensor));
            // The pour-time check runs only with AI turned on.
            AppProperties.Instance().IsAIEnabled = true;
            // MessageLog collects the messages the app shows while it is open.
            using (var log = new MessageLog())
            {
                await AIDetectPourtingTimeTaskManager.CheckAIPouringTime(sensor.UUID);
                // A ConfirmCustom message is how the found pour time is offered to the user.
                Assert.Contains(log.Messages, message => message.Type == Core.Utility.Messages.MessageType.ConfirmCustom);
            }
        }

        [Fact]
        public async Task PasswordRecoveryOfAKnownAddressIsSentAndGoesBackToTheLogin()
        {
            // The presenter is the page's BindingContext; the null argument is passed to the page
            // constructor as given.
            var presenter = (LoginAccountPresenter)new LoginAccountPage(null).BindingContext;
            // Switches the login page to its recover view before filling the email.
            presenter.ToogleLoginRecoverViewVisibility.Execute(null);
            presenter.RecoverAccountForm.Email = "bob@example.com";

            presenter.RecoverPasswordCommand.Execute(null);

            // Waits until the message with this localized key is shown.
            await SceneFixture.Shown("login_recover_password_success");
            // After success the page is back on the login view.
            Assert.False(presenter.AccountField.IsRecoverViewVisible);
            // The server recorded a reset request for this address.
            Assert.Contains(_server.State["PasswordResets"], r => (string)r["Email"] == "bob@example.com");
        }

        [Fact]
        public async Task ASignUpReachesTheEmailSentPageWhoseResendSucceeds()
        {
            // A unique address, so each run registers a new account on the shared server.
            var email = "dan" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@site.com";
            var form = SceneFixture.Push(new RegisterAccountPage(null));
            var fields = ((RegisterAccountPresenter)form.BindingContext).AccountForm;
            // The username is the email itself, so both fields get the same value.
            fields.Email = fields.Username = email;
            fields.Company = "Builders " + email;
            fields.Country = "Norway";
            fields.Password1 = fields.Password2 = "longpass1";
            // Both ticks are needed for the form to submit.
            fields.IsOwner = fields.IsTermAndConditionAccepted = true;

            ((RegisterAccountPresenter)form.BindingContext).BottomButtonCommand.Execute(null);

            // Success pushes the second registration page onto the navigation stack.
            await SceneFixture.Until(() => Application.Current.MainPage.Navigation.NavigationStack.Last() is RegisterAccountPage2);
            var sent = (RegisterAccountPresenter)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext;
            Assert.Equal(email, sent.Fields.VerifyEmail);
            sent.ResendEmailCommand.Execute(null);
            await SceneFixture.Shown("register_account_invite_success");
            // The server counts one resend for this registration.
            Assert.Equal(1, (int)_server.State["Registrations"].Single(r => (string)r["Email"] == email)["Resent"]);
        }

        [Fact]
        public async Task GuestProjectsTickedOnTheMigrationPageMoveToTheCompany()
        {
            // A guest's project, synced as the guest's.
            var project = new Project { Name = "Guest pier" };
            // The project is added and synced while the account is still a guest.
            Assert.True(DALServiceManager.UISingleton().Add(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(DALServiceManager.UISingleton()));
            // Sets up navigation, which the migration page uses once it has finished.
            SceneFixture.Navigation();
            var alice = await LogIn("alice", "alice-pass");
            // Logging in before the page is built means it lists the guest's items for the
            // logged-in company.
            var migration = new MigrationPage().ViewModel;

            // Tapping the right image ticks only the guest project made above.
            migration.OnRightImageTapped(migration.AllItems.Single(cell => cell.DBEntity.UUID == project.UUID));
            migration.BottomButtonCommand.Execute(null);

            // The move finishes asynchronously, so the test polls the server's saved projects
            // until this one carries the company's UUID.
            await SceneFixture.Until(() => (string)_server.State["Projects"].Single(p => (string)p["Data"]["uuid"] == project.UUID)["Data"]["company_uuid"] == alice.CompanyUUID);
        }

        [Fact]
        public async Task ManageUsersListsTheCompanysUsers()
        {
            await LogIn("alice", "alice-pass");
            // Null is passed to the page constructor as given; the user list is loaded by the
            // explicit call below.
            var page = new ManageUsersPage(null);

            await page.Presenter.GetUserList();

            // Flattens the grouped list into one list of emails.
            var emails = page.Presenter.UserGroups.SelectMany(group => group).Select(user => user.Email).ToList();
            // The asking user is left out.
            Assert.Equal(new[] { "bob@example.com" }, emails);
        }

        [Fact]
        public async Task ARoleChangedOnTheEditUserPageIsSavedInTheCloud()
        {
            // A private server, because the role change would alter seed data the other tests
            // read.
            using var server = new CloudServerProcess();
            UseServer(server);
            await LogIn("alice", "alice-pass");
            var list = SceneFixture.Push(new ManageUsersPage(null));
            await list.Presenter.GetUserList();
            // The list holds exactly one other user.
            var bob = list.Presenter.UserGroups.SelectMany(group => group).Single();

            // ClickOnMore opens the user's menu, and PickMenuItem chooses the entry titled with
            // the localized "all_edit" string, which opens the edit page.
            SceneFixture.PickMenuItem(() => list.Presenter.Interactor.ClickOnMore(bob), StringService.GetLocalizedString("all_edit"));
            var edit = (EditUsersProfilePage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            // The loaded user's form ends with the save button off.
            await SceneFixture.Until(() => edit.Presenter.FormFields.Email == "bob@example.com" && !edit.Presenter.BottomButtonCommand.CanExecute(null));
            // As the form shows a user whose list holds every company project.
            edit.Presenter.FormFields.AllCompanyProjects = true;
            // Choosing "admin" is expected to be saved as role id 2 below.
            edit.Presenter.FormFields.RoleSelected = "admin";
            edit.Presenter.BottomButtonCommand.Execute(null);

            // The role changes and new projects still reach bob.
            var bobUUID = (string)User(server.State, "bob")["UUID"];
            // Polls until the user's membership has role id 2 and is still added to new projects.
            await SceneFixture.Until(() => server.State["Memberships"].Single(m => (string)m["UserUUID"] == bobUUID) is var m && (int)m["SmartRockRoleId"] == 2 && (bool)m["AddToNewProjects"]);
        }

        [Fact]
        public async Task EditedNamesOfMyProfileAreSentToTheCloud()
        {
            await LogIn("bob", "bob-pass");
            // Pushed so the edit page can be pushed on top of it.
            var profile = SceneFixture.Push(new MyProfile(null));
            profile.Presenter.EditProfileCommand.Execute(null);
            var edit = (EditProfilePage)Application.Current.MainPage.Navigation.NavigationStack.Last();

            edit.Presenter.FormFields.FirstName = "Robert";
            edit.Presenter.FormFields.LastName = "Builder";
            // Saves the edited names through the profile page's bottom button.
            edit.Presenter.BottomButtonCommand.Execute(null);

            await SceneFixture.Shown("profile_update_success");
            // Both names are read from the server's saved user, not from the app.
            Assert.Equal(("Robert", "Builder"), ((string)User(_server.State, "bob")["FirstName"], (string)User(_server.State, "bob")["LastName"]));
        }

        [Fact]
        public async Task FeedbackIsSentWithTheFollowUpChoice()
        {
            await LogIn("bob", "bob-pass");
            var form = (FeedbackFormPresenter)new FeedbackFormPage(null).BindingContext;
            // The spaces around the text are trimmed before sending, as the stored text below
            // shows.
            form.Fields.UserFeedback = " Works well on site. ";
            form.Fields.IsFeedbackFollowupEnabled = true;

            form.SubmitFeedbackCommand.Execute(null);

            await SceneFixture.Shown("feedback_form_send_success");
            // Exactly one feedback entry must be saved on the server.
            var sent = Assert.Single(_server.State["Feedback"]);
            Assert.Equal("Works well on site.", (string)sent["UserFeedback"]);
            Assert.True((bool)sent["IsFeedbackFollowupEnabled"]);
        }

        [Fact]
        public async Task AUserOfTwoCompaniesSwitchesToTheOtherCompany()
        {
            // A private server, because the invitation adds a membership the seed data lacks.
            using var server = new CloudServerProcess();
            UseServer(server);
            SceneFixture.Navigation();
            await LogIn("carol", "carol-pass");
            // The invited user gets role 1 and no projects.
            var invited = await InviteUserTaskManager.InviteUser(new InviteUserRequest { Email = "alice@example.com", RoleId = 1, Projects = new List<string>() });
            // The raw answer is compared as text after its quotes are trimmed.
            Assert.Equal("2", invited.ToString().Trim('"'));
            CloudServiceManager.Current.LogoutEverythingAsync();
            await LogIn("alice", "alice-pass");
            // Picks whichever of the two seed companies is not the current one, so the test works
            // with either as the starting company.
            var other = Account.Current.CompanyName == "Demo Ready-Mix" ? "Demo Construction" : "Demo Ready-Mix";
            var page = new CompanySelectionPage(null);
            // The interactor is reached through the presenter's router, where it is the DataStore.
            var interactor = (CompanySelectionInteractor)((CompanySelectionRouter)page.Presenter.DataPassing).DataStore;
            var companies = await interactor.GetCompanyList();

            // Companies are matched by the name shown in each item's FirstItem.
            interactor.SelectedCompany(companies.Single(company => company.FirstItem == other));

            // The switch finishes asynchronously; the test waits until the current account reports
            // the other company.
            await SceneFixture.Until(() => Account.Current.CompanyName == other);
        }

        [Fact]
        public async Task AChangedPasswordIsTheOneThatLogsIn()
        {
            // A private server, because the password change would break the shared seed login.
            using var server = new CloudServerProcess();
            UseServer(server);
            await LogIn("carol", "carol-pass");
            var profile = SceneFixture.Push(new MyProfile(null));
            profile.Presenter.ChangePasswordCommand.Execute(null);
            var change = (ChangePasswordPage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            change.Presenter.FormFields.CurrentPassword = "carol-pass";
            change.Presenter.FormFields.Password = "carol-new-pass";
            change.Presenter.FormFields.ConfirmedPassword = "carol-new-pass";

            change.Presenter.BottomButtonCommand.Execute(null);

            await SceneFixture.Shown("change_password_success");
            CloudServiceManager.Current.LogoutEverythingAsync();
            // Once changed, the old password is refused.
            await Assert.ThrowsAsync<InvalidTokenException>(() => LogIn("carol", "carol-pass"));
            // The new password logs the same user in.
            Assert.Equal("carol", (await LogIn("carol", "carol-new-pass")).UserName);
        }

        [Fact]
        public async Task ADeletedAccountIsGoneFromTheCloudAndLoggedOut()
        {
            // A private server, because the seed user is deleted.
            using var server = new CloudServerProcess();
            UseServer(server);
            SceneFixture.Navigation();
            await LogIn("carol", "carol-pass");
            var profile = SceneFixture.Push(new MyProfile(null));

            // On My Profile the bottom button deletes the account after a confirmation, which
            // ConfirmAsync answers.
            profile.Presenter.BottomButtonCommand.Execute(null);
            await SceneFixture.ConfirmAsync();

            await SceneFixture.Shown("my_profile_delete_account_success");
            // The user is gone from the server's saved state and the app is back to a guest
            // account.
            Assert.Null(User(server.State, "carol"));
            Assert.True(Account.Current.IsAnonymous);
        }
    }
}
