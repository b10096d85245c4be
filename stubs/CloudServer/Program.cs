// Stand-in for the app's cloud backend: every /backend/api/ path of the app's Refit interfaces
// (the A.cs versions) and the share-validity GETs, on ASP.NET Core minimal APIs.
// Start: dotnet run --project stubs/CloudServer -- [--data state.json] [--seed seed.json] [--urls http://127.0.0.1:8000]
// Request bodies may be gzip-compressed (the app's handler does that); bearer tokens come from
// oauth/token/ and are checked on every call that needs one (401 when missing or unknown).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CloudServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static CloudServer.Http;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:8000");
}
Store.Load(builder.Configuration["data"], builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));

var app = builder.Build();
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

const string Api = "/backend/api";
const string AnyApp = "{app:regex(^(smartrock|evravel|smartconcrete)$)}";

#region OAuth and password

// Form fields: grant_type password (username, password), refresh_token (refresh_token) or
// client_credentials (scope); client_id/client_secret are taken as sent.
app.MapPost(Api + "/oauth/token/", (HttpRequest req) => Handle(req, Need.None, c =>
{
    var form = QueryHelpers.ParseQuery(c.Body);
    string F(string key) => form.TryGetValue(key, out var v) ? v.ToString() : null;
    switch (F("grant_type"))
    {
        case "password":
            var user = Store.FindUser(F("username"));
            return user != null && user.Password == F("password")
                ? IssueToken(user.UUID, F("scope") ?? "read write")
                : Json(new { error = "invalid_grant", error_description = "Invalid credentials given." }, 400);
        case "refresh_token":
            var old = Store.S.Tokens.FirstOrDefault(t => t.RefreshToken != null && t.RefreshToken == F("refresh_token"));
            if (old == null || Store.UserById(old.UserUUID) == null)
            {
                return Json(new { error = "invalid_grant", error_description = "Invalid refresh token." }, 400);
            }
            Store.S.Tokens.Remove(old);
            return IssueToken(old.UserUUID, old.Scope);
        case "client_credentials":
            return IssueToken(null, F("scope") ?? "sync");
        default:
            return Json(new { error = "unsupported_grant_type" }, 400);
    }
}));

// RecoverPasswordRequest {Email}: success for a known address (a reset key is recorded), 404 otherwise.
app.MapPost(Api + "/auth/password/reset/", (HttpRequest req) => Handle(req, Need.None, c =>
{
    var email = (string)c.Obj["Email"];
    var user = Store.S.Users.FirstOrDefault(u => Store.Same(u.Email, email));
    if (user == null)
    {
        return Json(new { Email = new[] { "No user with this e-mail address." } }, 404);
    }
    Store.S.PasswordResets.Add(new JObject { ["Email"] = user.Email, ["UserUUID"] = user.UUID, ["Key"] = Store.NewToken(), ["At"] = Store.Now() });
    return Json(new { detail = "Password reset e-mail has been sent." });
}));

#endregion

#region Platform: user, device, version

app.MapPost(Api + "/token-info/", (HttpRequest req) => Handle(req, Need.User, c => Json(Store.LoggedInfo(c.User))));

// DeviceApp, kept per DeviceID with the device header and the token's user.
app.MapPost(Api + "/platform/update-mobile-device/", (HttpRequest req) => Handle(req, Need.Token, c =>
{
    var device = c.Obj;
    device["Uid"] = c.Device;
    device["UserUUID"] = c.User?.UUID;
    device["UpdatedAt"] = Store.Now();
    var id = (string)device["DeviceID"] ?? c.Device;
    Store.S.Devices.RemoveAll(d => ((string)d["DeviceID"] ?? (string)d["Uid"]) == id);
    Store.S.Devices.Add(device);
    return Json(device);
}));

app.MapGet(Api + "/platform/get-mobile-version/{appType}", (HttpRequest req, string appType) => Handle(req, Need.Token, c =>
    Store.S.AppVersions.TryGetValue(appType, out var version)
        ? Json(version)
        : Json(new { detail = $"No version published for app type {appType}." }, 404)));

app.MapDelete(Api + "/platform/delete-user/", (HttpRequest req) => Handle(req, Need.User, c =>
{
    Store.S.Memberships.RemoveAll(m => m.UserUUID == c.User.UUID);
    Store.S.Tokens.RemoveAll(t => t.UserUUID == c.User.UUID);
    Store.S.Users.Remove(c.User);
    return Str($"User {c.User.UserName} deleted");
}));

app.MapPost(Api + "/platform/submit-feedback/", (HttpRequest req) => Handle(req, Need.Token, c =>
{
    var feedback = c.Obj;
    feedback["UserUUID"] = c.User?.UUID;
    feedback["CompanyUUID"] = c.Company?.UUID;
    feedback["At"] = Store.Now();
    Store.S.Feedback.Add(feedback);
    return Json(feedback);
}));

#endregion

#region Platform: company users, roles, invitations

// InviteUserRequest {Email, RoleId, WebAccess, AllCompanyProjects, Projects, AddToNewProjects};
// answers a quoted code: "0" no user and no valid role, "1" user found but new to the company
// and no valid role, "2" user added to the company, "3" user already has the projects,
// "4" user in the company (projects added), "5" invitation already sent, "6" invitation sent.
app.MapPost(Api + "/platform/invite-user/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var r = c.Obj;
    var email = (string)r["Email"];
    var roleId = (int?)r["RoleId"] ?? 0;
    var all = (bool?)r["AllCompanyProjects"] ?? false;
    var projects = r["Projects"]?.ToObject<List<string>>() ?? new List<string>();
    var user = Store.S.Users.FirstOrDefault(u => Store.Same(u.Email, email));
    if (user == null)
    {
        if (Store.S.Invitations.Any(i => i.CompanyUUID == c.Company.UUID && Store.Same(i.Email, email)))
        {
            return Str("5");
        }
        if (Store.RoleById(roleId) == null || string.IsNullOrWhiteSpace(email))
        {
            return Str("0");
        }
        Store.S.Invitations.Add(new Invitation
        {
            Email = email.Trim(), CompanyUUID = c.Company.UUID, InvitedBy = c.User.UUID, RoleId = roleId,
            WebAccess = (bool?)r["WebAccess"] ?? false, AllProjects = all, AddToNewProjects = (bool?)r["AddToNewProjects"] ?? false,
            Projects = projects, SentAt = Store.Now(), SentCount = 1
        });
        return Str("6");
    }
    var m = Store.Member(user.UUID, c.Company.UUID);
    if (m == null)
    {
        if (Store.RoleById(roleId) == null)
        {
            return Str("1");
        }
        m = new Membership
        {
            UserUUID = user.UUID, CompanyUUID = c.Company.UUID, IsActive = true, WebAccess = (bool?)r["WebAccess"] ?? false,
            AllProjects = all, AddToNewProjects = (bool?)r["AddToNewProjects"] ?? false, Projects = projects
        };
        Store.SetRole(m, roleId);
        Store.S.Memberships.Add(m);
        return Str("2");
    }
    if (all ? m.AllProjects : projects.Count > 0 && projects.All(m.Projects.Contains))
    {
        return Str("3");
    }
    m.AllProjects |= all;
    m.Projects = m.Projects.Union(projects).ToList();
    return Str("4");
}));

app.MapGet(Api + "/platform/get-roles/", (HttpRequest req) => Handle(req, Need.Token, c => Json(new
{
    SmartRockRoles = Store.S.Roles.Where(r => r.App == "SmartRock").Select(r => new { r.RoleId, r.RoleName }),
    SmartConcreteRoles = Store.S.Roles.Where(r => r.App == "SmartConcrete").Select(r => new { r.RoleId, r.RoleName })
})));

// The company's users and pending invitations, the asking user left out.
app.MapGet(Api + "/platform/company-users/", (HttpRequest req) => Handle(req, Need.Company, c => Json(new
{
    Users = Store.S.Memberships.Where(m => m.CompanyUUID == c.Company.UUID && m.UserUUID != c.User.UUID).Select(Store.CompanyUser)
        .Concat(Store.S.Invitations.Where(i => i.CompanyUUID == c.Company.UUID).Select(Store.CompanyUser))
})));

// The users who see the project (and invitations naming it), the asking user left out.
app.MapGet(Api + "/platform/project-users/", (HttpRequest req) => Handle(req, Need.User, c =>
{
    var project = Store.ProjectById(c.Query("project-uuid"));
    if (project == null)
    {
        return Json(new { detail = "Project not found." }, 404);
    }
    return Json(new
    {
        Users = Store.S.Memberships.Where(m => m.UserUUID != c.User.UUID && Store.MemberSees(m, project)).Select(Store.CompanyUser)
            .Concat(Store.S.Invitations.Where(i => i.CompanyUUID == project.Scope && (i.AllProjects || i.Projects.Contains(project.UUID))).Select(Store.CompanyUser))
    });
}));

// UserRequest. A pending invitation is resent with the new settings, or deleted when IsActive is
// false; a member gets the new role, state, flags and (when given) project list.
app.MapPost(Api + "/platform/update-invitation/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var r = c.Obj;
    var roleId = (int?)r["RoleId"] ?? 0;
    var projects = r["Projects"]?.ToObject<List<string>>();
    var invitation = Store.S.Invitations.FirstOrDefault(i => i.CompanyUUID == c.Company.UUID && Store.Same(i.Email, (string)r["Email"]));
    if (invitation != null)
    {
        if (!((bool?)r["IsActive"] ?? true))
        {
            Store.S.Invitations.Remove(invitation);
            return Str("Invitation deleted successfully");
        }
        invitation.RoleId = Store.RoleById(roleId) != null ? roleId : invitation.RoleId;
        invitation.WebAccess = (bool?)r["IsWebAccess"] ?? invitation.WebAccess;
        invitation.AddToNewProjects = (bool?)r["IsAddToNewProjects"] ?? invitation.AddToNewProjects;
        invitation.Projects = projects ?? invitation.Projects;
        invitation.SentAt = Store.Now();
        invitation.SentCount++;
        return Str("Invitation resent successfully");
    }
    var user = Store.FindUser((string)r["UserName"]) ?? Store.S.Users.FirstOrDefault(u => Store.Same(u.Email, (string)r["Email"]));
    var m = user == null ? null : Store.Member(user.UUID, c.Company.UUID);
    if (m == null)
    {
        return Json(new { detail = "No such user or invitation in this company." }, 404);
    }
    m.IsActive = (bool?)r["IsActive"] ?? m.IsActive;
    Store.SetRole(m, roleId);
    m.WebAccess = (bool?)r["IsWebAccess"] ?? m.WebAccess;
    m.AddToNewProjects = (bool?)r["IsAddToNewProjects"] ?? m.AddToNewProjects;
    if (projects != null)
    {
        m.AllProjects = false;
        m.Projects = projects;
    }
    return Json(Store.CompanyUser(m));
}));

// UserRequest: Projects becomes the user's (or invitation's) project list.
app.MapPost(Api + "/platform/update-project-access/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var r = c.Obj;
    var projects = r["Projects"]?.ToObject<List<string>>() ?? new List<string>();
    var invitation = Store.S.Invitations.FirstOrDefault(i => i.CompanyUUID == c.Company.UUID && Store.Same(i.Email, (string)r["Email"]));
    var user = Store.FindUser((string)r["UserName"]) ?? Store.S.Users.FirstOrDefault(u => Store.Same(u.Email, (string)r["Email"]));
    var m = user == null ? null : Store.Member(user.UUID, c.Company.UUID);
    List<string> before;
    if (invitation != null && (m == null || ((bool?)r["pendingInvite"] ?? false)))
    {
        before = invitation.Projects;
        invitation.Projects = projects;
    }
    else if (m != null)
    {
        before = m.AllProjects ? Store.S.Projects.Where(p => p.Scope == m.CompanyUUID).Select(p => p.UUID).ToList() : m.Projects;
        m.AllProjects = false;
        m.Projects = projects;
    }
    else
    {
        return Json(new { detail = "No such user or invitation in this company." }, 404);
    }
    return Str(before.Except(projects).Any() ? "Access revoked" : "Access granted");
}));

#endregion

#region Platform: producers and approved mixes

// The companies that use this (producer) company's mixes with an approved request: [{UUID, Name, Type}].
app.MapGet(Api + "/platform/producer-clients/", (HttpRequest req) => Handle(req, Need.Company, c =>
    Json(ProducerClients(c.Company.UUID).Select(id => Store.CompanyById(id)).Where(x => x != null).Select(x => new { x.UUID, x.Name, x.Type }))));

// {clientCompanyUUID: {company: {name}, projects: [projects using this producer's approved mixes]}}
app.MapGet(Api + "/platform/company/approved-mix-designs/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var ownMixes = Store.ProducerMixes().Where(x => (string)x.Producer["company_uuid"] == c.Company.UUID).Select(x => (string)x.Mix["uuid"]).ToHashSet();
    var answer = new JObject();
    foreach (var clientId in ProducerClients(c.Company.UUID))
    {
        var used = Store.ApprovedMixUUIDs(clientId).Where(ownMixes.Contains).ToHashSet();
        var projects = Store.S.Projects.Where(p => p.Scope == clientId && !p.IsDeleted && Sync.UsesMix(p.Data, used)).Select(p => Sync.Pull(p.Data));
        answer[clientId] = new JObject { ["company"] = new JObject { ["name"] = Store.CompanyById(clientId)?.Name }, ["projects"] = new JArray(projects) };
    }
    return Json(answer);
}));

// ProducerMixRequest {MixUUID}: a pending request of the company for the mix (kept when it exists).
app.MapPost(Api + "/platform/producer-mix-request/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var mixUUID = (string)c.Obj["MixUUID"];
    if (Store.MixById(mixUUID) == null)
    {
        return Json(new { detail = "Mix not found." }, 404);
    }
    var request = Store.S.MixRequests.FirstOrDefault(x => x.MixUUID == mixUUID && x.CompanyUUID == c.Company.UUID);
    if (request == null)
    {
        request = new MixRequest { MixUUID = mixUUID, CompanyUUID = c.Company.UUID, UserUUID = c.User.UUID, Status = "pending", At = Store.Now() };
        Store.S.MixRequests.Add(request);
    }
    return Json(request);
}));

app.MapGet(Api + "/platform/approved-mixes/", (HttpRequest req) => Handle(req, Need.Company, c => Json(ApprovedMixes(c.Company.UUID))));

app.MapGet(Api + "/platform/{uuid}/approved-mixes/", (HttpRequest req, string uuid) => Handle(req, Need.User, c =>
    Store.Member(c.User.UUID, uuid)?.IsActive == true ? Json(ApprovedMixes(uuid)) : Json(new { detail = "Not a member of this company." }, 403)));

// The producers of the company's approved mixes, with only those plants and mixes.
app.MapGet(Api + "/platform/producers-mix-list/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var approved = Store.ApprovedMixUUIDs(c.Company.UUID);
    var producers = new JArray();
    foreach (var producer in Store.S.Producers)
    {
        var plants = new JArray();
        foreach (var plant in (producer["plants"] as JArray ?? new JArray()).OfType<JObject>())
        {
            var mixes = (plant["mixes"] as JArray ?? new JArray()).OfType<JObject>().Where(m => approved.Contains((string)m["uuid"])).ToList();
            if (mixes.Count > 0)
            {
                var copy = (JObject)plant.DeepClone();
                copy["mixes"] = new JArray(mixes.Select(m => m.DeepClone()));
                plants.Add(copy);
            }
        }
        if (plants.Count > 0)
        {
            var copy = (JObject)producer.DeepClone();
            copy["plants"] = plants;
            producers.Add(copy);
        }
    }
    return Json(producers);
}));

#endregion

#region Profile

// Account JSON: the caller's first and last name.
app.MapPost(Api + "/profile/edit/user/", (HttpRequest req) => Handle(req, Need.User, c =>
{
    c.User.FirstName = (string)c.Obj["FirstName"] ?? c.User.FirstName;
    c.User.LastName = (string)c.Obj["LastName"] ?? c.User.LastName;
    return Json(Store.LoggedInfo(c.User));
}));

// Account JSON of another user (by UUID or UserName) of the caller's company.
app.MapPost(Api + "/profile/edit/company-user/", (HttpRequest req) => Handle(req, Need.Company, c =>
{
    var user = Store.UserById((string)c.Obj["UUID"]) ?? Store.FindUser((string)c.Obj["UserName"]);
    var m = user == null ? null : Store.Member(user.UUID, c.Company.UUID);
    if (m == null)
    {
        return Json(new { detail = "No such user in this company." }, 404);
    }
    user.FirstName = (string)c.Obj["FirstName"] ?? user.FirstName;
    user.LastName = (string)c.Obj["LastName"] ?? user.LastName;
    return Json(Store.CompanyUser(m));
}));

// ChangePasswordRequest {CurrentPassword, Password, ConfirmedPassword}.
app.MapPost(Api + "/profile/edit/user-password/", (HttpRequest req) => Handle(req, Need.User, c =>
{
    var r = c.Obj;
    if ((string)r["CurrentPassword"] != c.User.Password)
    {
        return Str("Current password is not correct", 400);
    }
    if ((string)r["Password"] == c.User.Password)
    {
        return Str("New password is similar to current password", 400);
    }
    if (string.IsNullOrEmpty((string)r["Password"]) || (string)r["Password"] != (string)r["ConfirmedPassword"])
    {
        return Str("Passwords do not match", 400);
    }
    c.User.Password = (string)r["Password"];
    return Str("Password Updated Successfully");
}));

#endregion

#region Sign-up and project access

// RegisterCompany. Answers a quoted code: "14" passwords differ, "13" user name taken, "9" e-mail
// taken, "8" company name taken, "7" no company with that CompanyID (UUID or name), "10" created
// (owner of a new company, or joined through an invitation), "11" joined, waiting for the
// company to confirm (inactive membership).
app.MapPost(Api + "/identity/signup/user/non-member/", (HttpRequest req) => Handle(req, Need.Token, c =>
{
    var r = c.Obj;
    string F(string key) => ((string)r[key])?.Trim();
    if (string.IsNullOrEmpty((string)r["Password"]) || (string)r["Password"] != (string)r["ConfirmPassword"])
    {
        return Str("14");
    }
    if (string.IsNullOrEmpty(F("UserName")) || Store.S.Users.Any(u => u.UserName == F("UserName")))
    {
        return Str("13");
    }
    if (string.IsNullOrEmpty(F("Email")) || Store.S.Users.Any(u => Store.Same(u.Email, F("Email"))))
    {
        return Str("9");
    }
    var isOwner = (bool?)r["IsOwner"] ?? false;
    var company = isOwner ? null : Store.CompanyById(F("CompanyID")) ?? Store.S.Companies.FirstOrDefault(x => Store.Same(x.Name, F("CompanyID")));
    if (isOwner && Store.S.Companies.Any(x => Store.Same(x.Name, F("CompanyName"))))
    {
        return Str("8");
    }
    if (!isOwner && company == null)
    {
        return Str("7");
    }

    var user = new User { UUID = Store.NewId(), UserName = F("UserName"), Email = F("Email"), Password = (string)r["Password"], FirstName = F("FirstName"), LastName = F("LastName"), Phone = F("Phone") };
    Store.S.Users.Add(user);
    Store.AcceptInvitations(user);
    if (isOwner)
    {
        company = new Company { UUID = Store.NewId(), Name = F("CompanyName"), Country = F("Country"), Type = 1, AccessApps = Store.S.NewCompanyAccessApps.ToList() };
        Store.S.Companies.Add(company);
        var m = new Membership { UserUUID = user.UUID, CompanyUUID = company.UUID, IsActive = true, WebAccess = true, AllProjects = true, AddToNewProjects = true };
        m.SmartRockRoleId = Store.S.Roles.FirstOrDefault(x => x.App == "SmartRock" && x.RoleName == "owner")?.RoleId;
        m.SmartConcreteRoleId = Store.S.Roles.FirstOrDefault(x => x.App == "SmartConcrete" && x.RoleName == "owner")?.RoleId;
        Store.S.Memberships.Add(m);
    }
    else if (Store.Member(user.UUID, company.UUID) == null)
    {
        Store.S.Memberships.Add(new Membership { UserUUID = user.UUID, CompanyUUID = company.UUID, IsActive = false });
    }

    var registration = (JObject)r.DeepClone();
    registration.Remove("Password");
    registration.Remove("ConfirmPassword");
    registration["UserUUID"] = user.UUID;
    registration["CompanyUUID"] = company.UUID;
    registration["CreatedAt"] = Store.Now();
    registration["Resent"] = 0;
    Store.S.Registrations.Add(registration);
    return Str(Store.Member(user.UUID, company.UUID).IsActive ? "10" : "11");
}));

// RegisterCompany of an earlier sign-up: "0" no sign-up with that e-mail, "12" no such user name,
// "11" confirmation sent again.
app.MapPost(Api + "/identity/signup/company-user/member/", (HttpRequest req) => Handle(req, Need.Token, c =>
{
    var email = (string)c.Obj["Email"];
    var userName = ((string)c.Obj["UserName"])?.Trim();
    var registration = Store.S.Registrations.LastOrDefault(x => Store.Same((string)x["Email"], email));
    if (registration == null)
    {
        return Str("0");
    }
    if (!string.IsNullOrEmpty(userName) && Store.FindUser(userName) == null)
    {
        return Str("12");
    }
    registration["Resent"] = ((int?)registration["Resent"] ?? 0) + 1;
    return Str("11");
}));

// AnonymousProjectAccess {Email, FirstName, LastName, ProjectUUID}; no bearer.
app.MapPost(Api + "/platform/anonymous-project-access/", (HttpRequest req) => Handle(req, Need.None, c =>
{
    var r = c.Obj;
    if (Store.ProjectById((string)r["ProjectUUID"]) == null)
    {
        return Str("Project not found", 404);
    }
    r["At"] = Store.Now();
    Store.S.AccessRequests.Add(r);
    return Str("Access requested");
}));

#endregion

#region Sync

app.MapPost(Api + "/" + AnyApp + "/v2/sync/request/", (HttpRequest req) => Handle(req, Need.Token, c => Json(Sync.Request(c, c.Obj))));

app.MapPost(Api + "/" + AnyApp + "/v2/sync/response/", (HttpRequest req) => Handle(req, Need.Token, c => Json(Sync.Push(c, c.Obj))));

app.MapPost(Api + "/smartconcrete/v2/sync/producer/", (HttpRequest req) => Handle(req, Need.Token, c => Json(Sync.Producers(c.Obj, req.Query))));

// SyncTransferRequest {projects: [uuid]}: the projects move to the caller's company. The move is
// their newest edit: the app marks its own copies read-only with the time the answer comes back,
// so the move is stamped a second later for the next sync to pull the company's copy over them.
app.MapPost(Api + "/{app:regex(^(smartrock|smartconcrete)$)}/v2/sync/transfer/", (HttpRequest req) => Handle(req, Need.User, c =>
{
    var uuids = c.Obj["projects"]?.ToObject<List<string>>() ?? new List<string>();
    int moved = 0;
    foreach (var project in uuids.Select(Store.ProjectById).Where(p => p != null))
    {
        project.Scope = c.Scope;
        project.Data["company_uuid"] = c.Company?.UUID;
        project.Data["edited_at_timestamp"] = Store.Now() + 1;
        project.CreatedBy ??= c.User.UUID;
        moved++;
    }
    return Str($"ok: {moved} moved, {uuids.Count - moved} not on the server yet");
}));

// Share links: plain 1 when the project (or mix) is on the server, 0 otherwise. No bearer.
app.MapGet(Api + "/" + AnyApp + "/v2/share/{uuid}/", (HttpRequest req, string uuid) => Handle(req, Need.None, c =>
    Results.Text(Store.ProjectById(uuid) is Record p && !p.IsDeleted ? "1" : "0")));

app.MapGet(Api + "/" + AnyApp + "/v2/share_mix/{uuid}/", (HttpRequest req, string uuid) => Handle(req, Need.None, c =>
    Results.Text(Store.MixById(uuid) != null ? "1" : "0")));

#endregion

OutsideServices.Map(app);
app.Run();

namespace CloudServer
{
    /// <summary>What a route needs from the caller: nothing, any token, a user's token, or a user in a company.</summary>
    public enum Need { None, Token, User, Company }

    /// <summary>One request: its (gunzipped) body and who sends it.</summary>
    public class Call
    {
        public HttpContext Ctx;
        public string Body;
        /// <summary>The Uid header (device UUID).</summary>
        public string Device;
        public TokenInfo Token;
        /// <summary>Null for an anonymous token.</summary>
        public User User;
        /// <summary>The company of the company-uuid header (or the user's first active one), when the user is an active member.</summary>
        public Company Company;
        public Membership Member;

        JObject _obj;
        public JObject Obj => _obj ??= string.IsNullOrWhiteSpace(Body) ? new JObject() : JObject.Parse(Body);

        public string Query(string key) => Ctx.Request.Query.TryGetValue(key, out var v) ? v.ToString() : null;

        /// <summary>Where what this caller syncs belongs: the company, else the user, else the device.</summary>
        public string Scope => Company?.UUID ?? (User != null ? "user:" + User.UUID : "device:" + Device);

        /// <summary>A project this caller gets without naming it.</summary>
        public bool Sees(Record project) => project.Scope == Scope && (Member == null || Store.MemberSees(Member, project));

        /// <summary>Null when the caller may go on; otherwise the answer (401 or 403).</summary>
        public IResult Authenticate(Need need)
        {
            string header = Ctx.Request.Headers.Authorization;
            var value = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
            Token = value == null ? null : Store.S.Tokens.FirstOrDefault(t => t.AccessToken == value);
            if (Token == null || Token.ExpiresAt < Store.Now())
            {
                return Http.Json(new { detail = "Authentication credentials were not provided or are invalid." }, 401);
            }
            User = Store.UserById(Token.UserUUID);
            if (Token.UserUUID != null && User == null)
            {
                return Http.Json(new { detail = "User not found." }, 401);
            }
            if (User != null)
            {
                string companyUUID = Ctx.Request.Headers["company-uuid"];
                Member = string.IsNullOrEmpty(companyUUID)
                    ? Store.S.Memberships.FirstOrDefault(m => m.UserUUID == User.UUID && m.IsActive)
                    : Store.Member(User.UUID, companyUUID);
                Member = Member?.IsActive == true ? Member : null;
                Company = Store.CompanyById(Member?.CompanyUUID);
            }
            if ((need == Need.User || need == Need.Company) && User == null || need == Need.Company && Company == null)
            {
                return Http.Json(new { detail = "You do not have permission to perform this action." }, 403);
            }
            return null;
        }
    }

    public static class Http
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static IResult Json(object value, int status = 200) =>
            Results.Text(JsonConvert.SerializeObject(value, Settings), "application/json", Encoding.UTF8, status);

        /// <summary>A JSON string literal, e.g. "3" with its quotes.</summary>
        public static IResult Str(string value, int status = 200) => Json(value, status);

        /// <summary>
        /// Reads the body (gunzipped when it is gzip), checks the caller, runs the route under the
        /// store's lock and saves the state after any call that is not a GET.
        /// </summary>
        public static async Task<IResult> Handle(HttpRequest req, Need need, Func<Call, IResult> route)
        {
            var ctx = req.HttpContext;
            var buffer = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(buffer);
            var bytes = buffer.ToArray();
            if (bytes.Length >= 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
                var plain = new MemoryStream();
                await gzip.CopyToAsync(plain);
                bytes = plain.ToArray();
            }

            var call = new Call { Ctx = ctx, Body = Encoding.UTF8.GetString(bytes), Device = ctx.Request.Headers["Uid"] };
            lock (Store.Lock)
            {
                try
                {
                    var result = (need == Need.None ? null : call.Authenticate(need)) ?? route(call);
                    if (!HttpMethods.IsGet(ctx.Request.Method))
                    {
                        Store.Save();
                    }
                    return result;
                }
                catch (JsonException e)
                {
                    return Json(new { detail = "Malformed JSON: " + e.Message }, 400);
                }
            }
        }

        /// <summary>The OAuth token answer; a user's token comes with a refresh token.</summary>
        public static IResult IssueToken(string userUUID, string scope)
        {
            var now = Store.Now();
            Store.S.Tokens.RemoveAll(t => t.ExpiresAt < now && t.RefreshToken == null);
            var token = new TokenInfo
            {
                AccessToken = Store.NewToken(),
                RefreshToken = userUUID != null ? Store.NewToken() : null,
                UserUUID = userUUID,
                Scope = scope,
                ExpiresAt = now + TokenLifetime
            };
            Store.S.Tokens.Add(token);
            return Json(new { access_token = token.AccessToken, token_type = "Bearer", expires_in = TokenLifetime, refresh_token = token.RefreshToken, scope });
        }

        const long TokenLifetime = 36000;

        /// <summary>Companies with an approved request for a mix of this producer company.</summary>
        public static IEnumerable<string> ProducerClients(string producerCompanyUUID)
        {
            var own = Store.ProducerMixes().Where(x => (string)x.Producer["company_uuid"] == producerCompanyUUID).Select(x => (string)x.Mix["uuid"]).ToHashSet();
            return Store.S.MixRequests.Where(r => r.Status == "approved" && own.Contains(r.MixUUID) && r.CompanyUUID != producerCompanyUUID)
                .Select(r => r.CompanyUUID).Distinct().ToList();
        }

        /// <summary>The mixes (ConcreteMix JSON) approved for the company.</summary>
        public static JArray ApprovedMixes(string companyUUID)
        {
            var approved = Store.ApprovedMixUUIDs(companyUUID);
            return new JArray(Store.ProducerMixes().Where(x => approved.Contains((string)x.Mix["uuid"])).Select(x => x.Mix.DeepClone()));
        }
    }
}
