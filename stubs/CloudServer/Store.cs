// Stand-in for the app's cloud backend: the state it keeps (users, companies, roles, memberships,
// invitations, tokens, synced projects/thresholds/mixes, producers, requests, devices, feedback),
// loaded from a seed or state JSON file and written back to the state file after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public class Role
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        /// <summary>"SmartRock" or "SmartConcrete".</summary>
        public string App { get; set; }
        public List<int> Permissions { get; set; } = new List<int>();
    }

    public class Company
    {
        public string UUID { get; set; }
        public string Name { get; set; }
        public List<string> AccessApps { get; set; } = new List<string>();
        /// <summary>PlatformCompanyType: 0 producer, 1 construction, 2 SmartConcrete.</summary>
        public int Type { get; set; }
        public string Country { get; set; }
    }

    public class User
    {
        public string UUID { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public bool IsStaff { get; set; }
    }

    /// <summary>A user's place in a company: active or not, a role per app, and project access.</summary>
    public class Membership
    {
        public string UserUUID { get; set; }
        public string CompanyUUID { get; set; }
        public bool IsActive { get; set; }
        public int? SmartRockRoleId { get; set; }
        public int? SmartConcreteRoleId { get; set; }
        public bool WebAccess { get; set; }
        public bool AllProjects { get; set; }
        public bool AddToNewProjects { get; set; }
        public List<string> Projects { get; set; } = new List<string>();
    }

    /// <summary>An invitation of an e-mail address that has no user yet.</summary>
    public class Invitation
    {
        public string Email { get; set; }
        public string CompanyUUID { get; set; }
        public string InvitedBy { get; set; }
        public int RoleId { get; set; }
        public bool WebAccess { get; set; }
        public bool AllProjects { get; set; }
        public bool AddToNewProjects { get; set; }
        public List<string> Projects { get; set; } = new List<string>();
        public long SentAt { get; set; }
        public int SentCount { get; set; }
    }

    public class TokenInfo
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>Null for an anonymous (client_credentials) token.</summary>
        public string UserUUID { get; set; }
        public string Scope { get; set; }
        public long ExpiresAt { get; set; }
    }

    /// <summary>
    /// A synced record as the app sent it (JSON names of the app's models). Scope is the owning
    /// company UUID, or "device:UID" for what an anonymous app synced.
    /// </summary>
    public class Record
    {
        public string Scope { get; set; }
        public string CreatedBy { get; set; }
        public JObject Data { get; set; }
        [JsonIgnore] public string UUID => (string)Data["uuid"];
        [JsonIgnore] public bool IsDeleted => (bool?)Data["is_deleted"] ?? false;
    }

    public class MixRequest
    {
        public string MixUUID { get; set; }
        public string CompanyUUID { get; set; }
        public string UserUUID { get; set; }
        /// <summary>"pending" until the producer approves it ("approved").</summary>
        public string Status { get; set; }
        public long At { get; set; }
    }

    public class State
    {
        public List<Role> Roles { get; set; } = new List<Role>();
        /// <summary>The apps a company made at sign-up may use.</summary>
        public List<string> NewCompanyAccessApps { get; set; } = new List<string>();
        public List<Company> Companies { get; set; } = new List<Company>();
        public List<User> Users { get; set; } = new List<User>();
        public List<Membership> Memberships { get; set; } = new List<Membership>();
        public List<Invitation> Invitations { get; set; } = new List<Invitation>();
        public List<TokenInfo> Tokens { get; set; } = new List<TokenInfo>();
        public List<Record> Projects { get; set; } = new List<Record>();
        public List<Record> Thresholds { get; set; } = new List<Record>();
        public List<Record> Mixes { get; set; } = new List<Record>();
        /// <summary>Producers (with plants and mixes) in the app's JSON, plus "company_uuid" of the producer company.</summary>
        public List<JObject> Producers { get; set; } = new List<JObject>();
        public List<MixRequest> MixRequests { get; set; } = new List<MixRequest>();
        /// <summary>Latest published version per app type number: {AppVersion, ForceUpdate}.</summary>
        public Dictionary<string, JObject> AppVersions { get; set; } = new Dictionary<string, JObject>();
        /// <summary>Sign-up forms as sent (password left out), with "created_at" and "resent".</summary>
        public List<JObject> Registrations { get; set; } = new List<JObject>();
        public List<JObject> AccessRequests { get; set; } = new List<JObject>();
        public List<JObject> PasswordResets { get; set; } = new List<JObject>();
        public List<JObject> Devices { get; set; } = new List<JObject>();
        public List<JObject> Feedback { get; set; } = new List<JObject>();
        /// <summary>Places the map search finds: {place_id, name, address, lat, lng}.</summary>
        public List<JObject> Places { get; set; } = new List<JObject>();
    }

    public static class Store
    {
        public static readonly object Lock = new object();
        public static State S = new State();
        static string _dataPath;

        #region Load and save

        /// <summary>
        /// The state file when it exists, else the seed file. Without a state file nothing is written.
        /// </summary>
        public static void Load(string dataPath, string seedPath)
        {
            _dataPath = dataPath;
            var from = dataPath != null && File.Exists(dataPath) ? dataPath : seedPath;
            if (from != null && File.Exists(from))
            {
                S = JsonConvert.DeserializeObject<State>(File.ReadAllText(from)) ?? new State();
            }
            Console.WriteLine($"CloudServer: state from {from ?? "(none)"}; {S.Users.Count} users, {S.Companies.Count} companies, {S.Projects.Count} projects" + (dataPath != null ? $"; saving to {dataPath}" : ""));
        }

        public static void Save()
        {
            if (_dataPath == null)
            {
                return;
            }
            var tmp = _dataPath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(S, Formatting.Indented));
            File.Move(tmp, _dataPath, true);
        }

        #endregion

        #region Helpers

        public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static string NewId() => Guid.NewGuid().ToString();

        public static string NewToken() => Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");

        public static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>A user by user name or e-mail.</summary>
        public static User FindUser(string nameOrEmail) =>
            string.IsNullOrWhiteSpace(nameOrEmail) ? null
            : S.Users.FirstOrDefault(u => u.UserName == nameOrEmail.Trim() || Same(u.Email, nameOrEmail));

        public static User UserById(string uuid) => S.Users.FirstOrDefault(u => u.UUID == uuid);

        public static Company CompanyById(string uuid) => S.Companies.FirstOrDefault(c => c.UUID == uuid);

        public static Membership Member(string userUUID, string companyUUID) =>
            S.Memberships.FirstOrDefault(m => m.UserUUID == userUUID && m.CompanyUUID == companyUUID);

        public static Role RoleById(int? id) => id == null ? null : S.Roles.FirstOrDefault(r => r.RoleId == id);

        public static Record ProjectById(string uuid) => S.Projects.FirstOrDefault(p => p.UUID == uuid);

        /// <summary>Owner and admin see every project of their company.</summary>
        public static bool IsManager(Membership m) =>
            new[] { RoleById(m.SmartRockRoleId)?.RoleName, RoleById(m.SmartConcreteRoleId)?.RoleName }.Any(r => r == "owner" || r == "admin");

        public static bool MemberSees(Membership m, Record project) =>
            m != null && m.IsActive && project.Scope == m.CompanyUUID
            && (m.AllProjects || IsManager(m) || project.CreatedBy == m.UserUUID || m.Projects.Contains(project.UUID));

        /// <summary>The role object of token-info: the role name and its permissions.</summary>
        static object AppRole(int? roleId)
        {
            var role = RoleById(roleId);
            return role == null ? null : new { RoleString = role.RoleName, Permissions = role.Permissions };
        }

        /// <summary>token-info: the user with every company membership (RequestLoggedInfoResult).</summary>
        public static object LoggedInfo(User u) => new
        {
            u.UUID,
            u.UserName,
            u.FirstName,
            u.LastName,
            u.IsStaff,
            PlatformUsers = S.Memberships.Where(m => m.UserUUID == u.UUID).Select(m =>
            {
                var c = CompanyById(m.CompanyUUID);
                return new
                {
                    PlatformUsers_Company = new { c?.UUID, c?.Name, AccessApps = c?.AccessApps ?? new List<string>(), Type = c?.Type ?? 0 },
                    m.IsActive,
                    Roles = new { SmartRockRole = AppRole(m.SmartRockRoleId), SmartConcreteRole = AppRole(m.SmartConcreteRoleId) }
                };
            }).ToList()
        };

        /// <summary>One entry of CompanyUsersListResponse.Users for a member.</summary>
        public static object CompanyUser(Membership m)
        {
            var u = UserById(m.UserUUID);
            return new
            {
                u?.UUID,
                u?.Email,
                u?.UserName,
                u?.FirstName,
                u?.LastName,
                Role = (RoleById(m.SmartRockRoleId) ?? RoleById(m.SmartConcreteRoleId))?.RoleName,
                m.IsActive,
                IsWebAccess = m.WebAccess,
                IsAddToNewProjects = m.AddToNewProjects,
                Projects = m.AllProjects ? S.Projects.Where(p => p.Scope == m.CompanyUUID && !p.IsDeleted).Select(p => p.UUID).ToList() : m.Projects,
                PendingInvite = false
            };
        }

        /// <summary>One entry of CompanyUsersListResponse.Users for a pending invitation.</summary>
        public static object CompanyUser(Invitation i) => new
        {
            UUID = (string)null,
            i.Email,
            UserName = (string)null,
            FirstName = (string)null,
            LastName = (string)null,
            Role = RoleById(i.RoleId)?.RoleName,
            IsActive = false,
            IsWebAccess = i.WebAccess,
            IsAddToNewProjects = i.AddToNewProjects,
            i.Projects,
            PendingInvite = true
        };

        /// <summary>Gives the role to the membership's slot for the role's app.</summary>
        public static void SetRole(Membership m, int roleId)
        {
            var role = RoleById(roleId);
            if (role == null)
            {
                return;
            }
            if (role.App == "SmartConcrete")
            {
                m.SmartConcreteRoleId = roleId;
            }
            else
            {
                m.SmartRockRoleId = roleId;
            }
        }

        /// <summary>Turns the invitations of this e-mail into active memberships of the user.</summary>
        public static void AcceptInvitations(User u)
        {
            foreach (var i in S.Invitations.Where(i => Same(i.Email, u.Email)).ToList())
            {
                var m = Member(u.UUID, i.CompanyUUID) ?? new Membership { UserUUID = u.UUID, CompanyUUID = i.CompanyUUID };
                if (!S.Memberships.Contains(m))
                {
                    S.Memberships.Add(m);
                }
                m.IsActive = true;
                SetRole(m, i.RoleId);
                m.WebAccess = i.WebAccess;
                m.AllProjects = i.AllProjects;
                m.AddToNewProjects = i.AddToNewProjects;
                m.Projects = m.Projects.Union(i.Projects ?? new List<string>()).ToList();
                S.Invitations.Remove(i);
            }
        }

        /// <summary>Every mix the producers offer, with its producer and plant.</summary>
        public static IEnumerable<(JObject Producer, JObject Plant, JObject Mix)> ProducerMixes() =>
            from p in S.Producers
            from pl in (p["plants"] as JArray ?? new JArray()).OfType<JObject>()
            from mx in (pl["mixes"] as JArray ?? new JArray()).OfType<JObject>()
            select (p, pl, mx);

        public static HashSet<string> ApprovedMixUUIDs(string companyUUID) =>
            S.MixRequests.Where(r => r.CompanyUUID == companyUUID && r.Status == "approved").Select(r => r.MixUUID).ToHashSet();

        /// <summary>A mix by UUID, from the synced mixes or from the producers.</summary>
        public static JObject MixById(string uuid) =>
            S.Mixes.FirstOrDefault(m => m.UUID == uuid)?.Data ?? ProducerMixes().Select(x => x.Mix).FirstOrDefault(m => (string)m["uuid"] == uuid);

        #endregion
    }
}
