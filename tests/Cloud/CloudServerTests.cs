using System;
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
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Properties;
using Core.Utility.Services;
using Plugin.FirebasePushNotification;
using SharedCode.UI.Scene.ListProducerMixes;
using SharedCode.Utility.Services;
using Tests.SharedCode;
using Xunit;

namespace Tests.Cloud
{
    /// <summary>
    /// The cloud server stand-in (stubs/CloudServer, built beside the tests) as a process of its own
    /// on a free port, with its seed users and a state file of its own.
    /// </summary>
    public sealed class CloudServerProcess : IDisposable
    {
        readonly Process _process;
        readonly string _folder = Path.Combine(Path.GetTempPath(), "apptests-cloud-" + Guid.NewGuid().ToString("N"));

        public string Url { get; }

        public CloudServerProcess()
        {
            // tests/bin/CONFIG/TFM/ → stubs/CloudServer/bin/CONFIG/TFM/CloudServer.dll
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = output.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(root, "stubs", "CloudServer", "bin", output.Parent.Name, output.Name, "CloudServer.dll");
            Assert.True(File.Exists(dll), "build stubs/CloudServer first: " + dll + " is missing");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            Directory.CreateDirectory(_folder);
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { dll, "--urls", Url.TrimEnd('/'), "--data", Path.Combine(_folder, "state.json") })
            {
                start.ArgumentList.Add(arg);
            }
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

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
    /// The log-in and sync jobs through the app's own classes (its login task, its cloud manager,
    /// its HTTP handler and its DAL) against the server stand-in, reached as the app reaches any
    /// server of its "Dynamic" environment.
    /// </summary>
    public class CloudServerTests : IClassFixture<CloudServerProcess>, IClassFixture<SceneFixture>
    {
        public CloudServerTests(CloudServerProcess server)
        {
            TestSetup.Services();
            AppProperties.Instance().Environment = "Dynamic";
            AppProperties.Instance().DynamicApiBaseUrl = server.Url;
            GlobalValues.IsMockup = false;
            GlobalValues.App = AppType.SmartRock;
            Encryptor.FuncMD5Encrypt = new EncryptionDelegator().MD5Encrypt;
            ServiceLocator.RegisterService<IHttpMessageHandlerFactory>(new HttpMessageHandlerFactory());
            ServiceLocator.RegisterService<ICloudAuthenticationServiceManager>(CloudServiceManager.Current);
            CloudServiceManager.Current.LogoutEverythingAsync();
            CloudServiceManager.Current.UpdateHttpClientServices();
        }

        static async Task<Account> LogIn(string userName, string password)
        {
            return await LoginTaskManager.Login(new Account(AccountType.Extended) { UserName = userName, Password = password }, false) as Account;
        }

        [Fact]
        public async Task RightPasswordLogsInToTheCompanyAndAWrongOneIsRefused()
        {
            await Assert.ThrowsAsync<InvalidTokenException>(() => LogIn("alice", "wrong"));
            Assert.True(Account.Current.IsAnonymous);

            var account = await LogIn("alice@example.com", "alice-pass");

            Assert.Same(Account.Current, account);
            Assert.True(account.SmartRockLoggedIn);
            Assert.Equal("Alice", account.FirstName);
            Assert.Equal("Demo Construction", account.CompanyName);
            Assert.Equal("owner", account.Role);
            Assert.True(account.EditGranted);
        }

        [Fact]
        public async Task ProjectPushedFromOneStoreIsPulledIntoAFreshStoreOfTheSameUser()
        {
            // Two stores, as on two phones: the app keeps one per environment file.
            var first = new DALServiceManager("T");
            var second = new DALServiceManager("D");
            await LogIn("bob", "bob-pass");
            var project = new Project { Name = "Pier " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Assert.True(first.Add(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(first));

            CloudServiceManager.Current.LogoutEverythingAsync();
            Assert.Null(second.GetProjectByUUID(project.UUID));
            await LogIn("bob", "bob-pass");
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(second));

            var pulled = second.GetProjectByUUID(project.UUID);
            Assert.NotNull(pulled);
            Assert.Equal(project.Name, pulled.Name);
            Assert.Equal(Account.Current.CompanyUUID, pulled.CompanyUUID);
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
            Assert.True(first.Archive(project));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync(first));
            Assert.True(first.GetProjectByUUID(project.UUID).IsArchived);

            CloudServiceManager.Current.LogoutEverythingAsync();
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
            Assert.True(Account.Current.IsAnonymous);
            Assert.True(await CloudServiceManager.Current.SyncWithProjectUUIDAsync(project.UUID));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync());

            var listed = new DALServiceManager().GetActiveProjects().Single(p => p.UUID == project.UUID);
            Assert.True(listed.IsReadOnly);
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
            Assert.True(await CloudServiceManager.Current.SyncWithMixUUIDAsync(mix.UUID));
            Assert.True(await CloudServiceManager.Current.SyncProjectsAsync());

            Assert.Contains(new DALServiceManager().GetActiveMixesResult().ToList(), m => m.UUID == mix.UUID);
        }

        [Fact]
        public async Task PushTokenKnownBeforeTheAppSubscribesIsSavedForTheDeviceSync()
        {
            // On the app's main thread: the push service registers at the process start
            // (ApplicationManager), and later the splash subscribes, as on every start.
            Looper main = null;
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
            handler.Post(() => CrossFirebasePushNotification.Current.RegisterForPushNotifications());
            handler.Post(() =>
            {
                DeviceProperties.Instance().DeviceToken = null;
                ServiceLocator.RegisterService<IPushNotification>(new PushNotification());
                ServiceLocator.RegisterService<IDevicePermission>(new DevicePermission());
                PushNotificationCenter.Inited = false;
                PushNotificationCenter.SubscribeAllAsync();
            });

            for (var waited = 0; PushNotificationCenter.GetDeviceToken() == null && waited < 10000; waited += 50)
            {
                await Task.Delay(50);
            }
            main.Quit();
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

            var presenter = new ListProducerMixesPresenter(new ListProducerMixesRouter { DataStore = new ListProducerMixesInteractor() });
            await SceneFixture.Until(() => presenter.IsListVisible);

            var group = Assert.Single(presenter.ProducerMixes);
            Assert.Equal("Demo Ready-Mix", group.Producer);
            Assert.Equal(new[] { ("25 MPa slab", false), ("32 MPa structural", true) },
                group.Select(mix => (mix.Title, mix.IsApproved)).OrderBy(mix => mix.Title));
        }

        [Fact]
        public async Task SensorPhotoUploadedToTheStorageStandInIsReadFromItsLink()
        {
            // Needs azurite's blob service on this machine (.ci/run starts it).
            var dal = new DALServiceManager("Production");
            var bytes = Guid.NewGuid().ToByteArray();
            var project = new Project { Name = "Photos" };
            var section = new Section { Name = "Deck" };
            var sensor = new Sensor { Name = "Photo", Image = new LocalImage { ImageBytes = bytes } };
            Assert.True(dal.Add(project) && dal.AddSectionToProject(section, project) && dal.AddSensorToSection(sensor, section));

            await AzureImageUpladingTaskManager.UploadImage(sensor.Image);

            var link = dal.GetSensorByUUID(sensor.UUID).ImageLink;
            Assert.StartsWith(sensor.UUID, link);
            using (var client = new System.Net.Http.HttpClient())
            {
                Assert.Equal(bytes, await client.GetByteArrayAsync(PropertyGenerator.GetAzureImageURI(link)));
            }
        }

        [Fact]
        public async Task AIPouringIndexIsWhereTheReadingsStartToRiseAfterAFlatStart()
        {
            // 12 h of 15-minute readings: 20 degrees until reading 15, then 0.5 degrees more each.
            var data = Enumerable.Range(0, 49).Select(i => i <= 15 ? 20f : 20f + 0.5f * (i - 15)).ToList();

            // Every second reading goes out; the service answers 7 (the last flat one sent).
            Assert.Equal(14, await AIDetectPourtingTimeTaskManager.GetPouringIndex(data, 2));
            Assert.Equal(0, await AIDetectPourtingTimeTaskManager.GetPouringIndex(data.Select(v => 20f).ToList(), 2));
        }
    }
}
