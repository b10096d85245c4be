/*
 * Tests the data layer against a real Realm store in a temporary folder unique to each run. The
 * static constructor points APP_DATA_DIR at that folder before forcing DBResourceManager's static
 * setup, so the store opens there. Each test gets a new instance whose constructor resets the
 * global settings to a guest on the local environment and builds a fresh DALServiceManager.
 * SyncRequest routes the cloud client's HTTP through SyncServer, so the tests can read the JSON
 * body a sync actually sent. Hash recomputes the expected child hashes for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Core.DAL;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using Newtonsoft.Json.Linq;
using Realms;
using Xunit;

namespace Tests.CoreDAL
{
    /// <summary>
    /// An in-test sync server: keeps the body of every sync request (gunzipped when gzipped) and
    /// answers with an empty diff.
    /// </summary>
    public class SyncServer : HttpMessageHandler, IHttpMessageHandlerFactory
    {
        /// <summary>
        /// Path and decoded body of each request, in the order SendAsync receives them; SyncRequest
        /// picks the single one whose path ends in /sync/request/.
        /// </summary>
        public readonly List<(string Path, string Body)> Requests = new List<(string, string)>();

        public HttpMessageHandler GetHttpMessageHandler(Func<Task<Token>> getToken, Func<Task> removeToken)
        {
            // The same instance handles every client the factory is asked for; getToken and
            // removeToken are not called, so no token is fetched or removed here.
            return this;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A request without content is recorded with an empty body rather than failing.
            var bytes = request.Content == null ? new byte[0] : await request.Content.ReadAsByteArrayAsync();
            // Only a body longer than two bytes that starts with the gzip signature is inflated;
            // any other body is decoded as UTF-8 unchanged.
            if (bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                using (var plain = new MemoryStream())
                {
                    gzip.CopyTo(plain);
                    bytes = plain.ToArray();
                }
            }
            Requests.Add((request.RequestUri.AbsolutePath, Encoding.UTF8.GetString(bytes)));
            // The answer is 200 with every diff list empty and more set to false, so the sync has
            // nothing to merge and SyncRequest can assert success.
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                RequestMessage = request,
                Content = new StringContent("{\"projects_diff\":[],\"thresholds_diff\":[],\"mixes_diff\":[],\"approved_mixes\":[],\"more\":false}", Encoding.UTF8, "application/json")
            };
        }
    }

    public class DALTests
    {
        /// <summary>
        /// The Guid makes the folder name unique, so separate runs never open the same store.
        /// </summary>
        static readonly string RealmFolder = Path.Combine(Path.GetTempPath(), "apptests-realm-" + Guid.NewGuid().ToString("N"));

        static DALTests()
        {
            // DBResourceManager makes its Realm configurations once per process, in the data
            // folder of that moment (here, unless another test class has opened a store before).
            Directory.CreateDirectory(RealmFolder);
            System.Environment.SetEnvironmentVariable("APP_DATA_DIR", RealmFolder);
            RuntimeHelpers.RunClassConstructor(typeof(DBResourceManager).TypeHandle);
        }

        readonly DALServiceManager _dal;

        public DALTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every test.
            TestSetup.Services();
            AppProperties.Instance().Environment = "Local";
            AppProperties.Instance().LocalApiBaseUrl = "127.0.0.1";
            GlobalValues.IsMockup = false;
            GlobalValues.App = AppType.SmartRock;
            Encryptor.FuncMD5Encrypt = new EncryptionDelegator().MD5Encrypt;
            Account.Current.CopyFrom(new Account(AccountType.Anonymous));
            // Each test gets its own manager for the "Local" environment, but every manager shares
            // the one store of this run.
            _dal = new DALServiceManager("Local");
        }

        (Project, Section, Sensor[]) AddProjectWithSensors(params string[] macs)
        {
            var project = new Project { Name = "Bridge" };
            Assert.True(_dal.Add(project));
            var section = new Section { Name = "Deck" };
            Assert.True(_dal.AddSectionToProject(section, project));
            var sensors = macs.Select(mac => new Sensor { Name = "Sensor " + mac, MacAddress = mac }).ToArray();
            foreach (var sensor in sensors)
            {
                Assert.True(_dal.AddSensorToSection(sensor, section));
            }
            return (project, section, sensors);
        }

        [Fact]
        public void DeletedAndArchivedProjectsLeaveTheActiveList()
        {
            var kept = new Project { Name = "Kept" };
            var deleted = new Project { Name = "Deleted" };
            var archived = new Project { Name = "Archived" };
            foreach (var project in new[] { kept, deleted, archived })
            {
                Assert.True(_dal.Add(project));
            }
            // A second project under a stored UUID is refused and leaves no write open: another
            // thread's write goes through.
            Assert.False(_dal.Add(new Project { UUID = kept.UUID, Name = "Kept twice" }));
            // Wait(5000) returns false if this second manager's write is still blocked after five
            // seconds.
            Assert.True(Task.Run(() => new DALServiceManager("Local").Add(new Project { Name = "Other" })).Wait(5000));
            // A null result from GetActiveProjects is counted as an empty set.
            Func<IEnumerable<Project>, HashSet<string>> uuids = projects => new HashSet<string>((projects ?? new Project[0]).Select(p => p.UUID));
            Assert.Subset(uuids(_dal.GetActiveProjects()), new HashSet<string> { kept.UUID, deleted.UUID, archived.UUID });

            Assert.True(_dal.MarkDeleted(deleted));
            Assert.True(_dal.Archive(archived));

            var active = uuids(_dal.GetActiveProjects());
            Assert.Contains(kept.UUID, active);
            Assert.DoesNotContain(deleted.UUID, active);
            Assert.DoesNotContain(archived.UUID, active);
            var archivedList = uuids(_dal.GetArchivedProjects());
            Assert.Contains(archived.UUID, archivedList);
            Assert.DoesNotContain(deleted.UUID, archivedList);
            Assert.True(_dal.GetProjectByUUID(deleted.UUID).IsDeleted);

            // Rearchive moves the archived project back from the archived list to the active one.
            Assert.True(_dal.Rearchive(archived));
            Assert.Contains(archived.UUID, uuids(_dal.GetActiveProjects()));
            Assert.DoesNotContain(archived.UUID, uuids(_dal.GetArchivedProjects()));
        }

        /// <summary>
        /// Joins the items with "." and takes the MD5 of the UTF-8 bytes. It returns the first 7 of
        /// the 32 lowercase hex digits. For example, items "a" and "b" hash the text "a.b".
        /// </summary>
        static string Hash(IEnumerable<string> items)
        {
            using (var md5 = MD5.Create())
            {
                var digest = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Join(".", items)));
                return string.Concat(digest.Select(b => b.ToString("x2"))).Substring(0, 7);
            }
        }

        /// <summary>
        /// The body of the sync request that a guest's sync of the store sends.
        /// </summary>
        async Task<JObject> SyncRequest()
        {
            var server = new SyncServer();
            // The server must be registered before the CloudServiceManager is built and
            // UpdateHttpClientServices runs, so that the manager's clients send through it.
            ServiceLocator.RegisterService<IHttpMessageHandlerFactory>(server);
            var cloud = new CloudServiceManager(AccountType.Anonymous);
            cloud.UpdateHttpClientServices();
            Assert.True(await cloud.SyncProjectsAsync(_dal));
            // Assert.Single fails if the sync sent no request to /sync/request/ or sent more than
            // one.
            return JObject.Parse(Assert.Single(server.Requests, r => r.Path.EndsWith("/sync/request/")).Body);
        }

        [Fact]
        public async Task SyncRequestCarriesTheHashesOfTheStoredProjects()
        {
            var (project, section, sensors) = AddProjectWithSensors("AA:00:00:00:00:02", "AA:00:00:00:00:03");
            _dal.Update(sensors[0], false);
            // DataUpdatedAt is set after Update and before CommitTransaction, so the stored sensor
            // carries this value when the sync reads it.
            sensors[0].DataUpdatedAt = 1700000000;
            Assert.True(_dal.CommitTransaction());

            var sent = (await SyncRequest())["projects"].Single(p => (string)p["uuid"] == project.UUID);
            var sentSection = sent["sections"].Single();

            // The rule: first 7 hex digits of the MD5 of the children, ordered by UUID, joined by ".".
            var sensorsHash = Hash(sensors.OrderBy(s => s.UUID).Select(s => s.EditedAt + "-" + s.DataUpdatedAt));
            var sectionsHash = Hash(new[] { sensorsHash + "-" + section.EditedAt });
            Assert.Equal(sensorsHash, (string)sentSection["sensors_hash"]);
            Assert.Equal(sectionsHash, (string)sent["sections_hash"]);
            // The project's own SyncRequestProject computes the same sections hash from the stored
            // project.
            Assert.Equal(new SyncRequestProject(_dal.GetProjectByUUID(project.UUID)).SectionsHash, (string)sent["sections_hash"]);
            Assert.Equal(project.EditedAt, (long)sent["edited_at_timestamp"]);
            Assert.Equal(1700000000, (long)sentSection["sensors"].Single(s => (string)s["uuid"] == sensors[0].UUID)["data_updated_at_timestamp"]);
        }

        [Fact]
        public async Task SyncRequestCarriesTheStoredMixes()
        {
            var mix = new ConcreteMix { Name = "C30" };
            Assert.True(_dal.Add(mix));

            // A stored mix is sent in the request's "mixes" list, looked up by its UUID.
            Assert.Contains((await SyncRequest())["mixes"], m => (string)m["uuid"] == mix.UUID);
        }
    }
}
