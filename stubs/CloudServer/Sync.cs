// Stand-in for the app's cloud backend: the sync comparison. sync/request/ compares the app's
// UUIDs, edit times, data times and child hashes with what the server holds and answers, per
// entity, PULL (with the server's record), PUSH, ALREADY_SYNC, PUSH_ALL or ALREADY_SYNC_ALL
// (SyncStatusType as numbers; a sensor has {data, edit}); sync/response/ stores what the app
// pushes; sync/producer/ answers the producer tree (pull only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public static class Sync
    {
        // SyncStatusType
        const int PULL = 0, PUSH = 1, ALREADY_SYNC = 2, PUSH_ALL = 3, ALREADY_SYNC_ALL = 5;

        const string Edited = "edited_at_timestamp", DataUpdated = "data_updated_at_timestamp";
        static readonly string[] DataKeys = { "data", "data_humidity", DataUpdated };
        static readonly string[] ChildKeys = { "sections", "sensors", "plants", "mixes" };

        #region Helpers

        static IEnumerable<JObject> Items(JToken list) => (list as JArray ?? new JArray()).OfType<JObject>();

        static long Time(JToken item, string key) => item?[key] is JValue v && v.Type != JTokenType.Null ? (long)v : 0;

        static bool IsDeleted(JToken item) => (bool?)item["is_deleted"] ?? false;

        /// <summary>The app's time against the server's: PUSH when the app's is newer, PULL when older.</summary>
        static int Compare(long app, long server) => app > server ? PUSH : app < server ? PULL : ALREADY_SYNC;

        static JObject Status(JToken uuid, JToken status) => new JObject { ["uuid"] = uuid, ["sync_status"] = status };

        static JObject SensorStatus(int data, int edit) => new JObject { ["data"] = data, ["edit"] = edit };

        /// <summary>A copy of the record without the given keys.</summary>
        static JObject Fields(JObject held, params string[] without)
        {
            var copy = (JObject)held.DeepClone();
            foreach (var key in without)
            {
                copy.Remove(key);
            }
            return copy;
        }

        /// <summary>The record in full, marked PULL, with its children (deleted ones left out) marked PULL too.</summary>
        public static JObject Pull(JObject held) => Pull(held, false);

        static JObject Pull(JObject held, bool sensor)
        {
            var copy = new JObject();
            foreach (var prop in held.Properties())
            {
                copy[prop.Name] = ChildKeys.Contains(prop.Name) && prop.Value is JArray list
                    ? new JArray(Items(list).Where(x => !IsDeleted(x)).Select(x => Pull(x, prop.Name == "sensors")))
                    : prop.Value.DeepClone();
            }
            copy["sync_status"] = sensor ? SensorStatus(PULL, PULL) : PULL;
            return copy;
        }

        /// <summary>Whether a section or sensor of the project uses one of the mixes.</summary>
        public static bool UsesMix(JObject project, HashSet<string> mixes) =>
            Items(project["sections"]).Any(s => mixes.Contains((string)s["mix_uuid"]) || Items(s["sensors"]).Any(z => mixes.Contains((string)z["mix_uuid"])));

        #endregion

        #region Hashes (as the app's SyncRequest builds them)

        static string Hash(IEnumerable<string> items)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(string.Join(".", items)));
            return Convert.ToHexString(bytes).ToLowerInvariant().Substring(0, 7);
        }

        static IEnumerable<JObject> ByUuid(JToken list) => Items(list).OrderBy(x => (string)x["uuid"], StringComparer.InvariantCulture);

        static string SensorsHash(JObject section) => Hash(ByUuid(section["sensors"]).Select(z => $"{Time(z, Edited)}-{Time(z, DataUpdated)}"));

        static string SectionsHash(JObject project) => Hash(ByUuid(project["sections"]).Select(s => $"{SensorsHash(s)}-{Time(s, Edited)}"));

        static string MixesHash(JObject plant) => Hash(ByUuid(plant["mixes"]).Select(m => $"{Time(m, Edited)}"));

        static string PlantsHash(JObject producer) => Hash(ByUuid(producer["plants"]).Select(p => $"{MixesHash(p)}-{Time(p, Edited)}"));

        #endregion

        #region sync/request

        /// <summary>
        /// SyncRequest → SyncRequestResult. A project the app names is compared when it is in the
        /// caller's scope, else sent as a read-only copy (naming a UUID is how shared projects are
        /// fetched); the caller's other projects, thresholds and mixes come as PULL.
        /// </summary>
        public static JObject Request(Call c, JObject body)
        {
            var projects = new JArray();
            var named = new HashSet<string>();
            foreach (var asked in Items(body["projects"]))
            {
                var uuid = (string)asked["uuid"];
                named.Add(uuid);
                var held = Store.ProjectById(uuid);
                if (held == null)
                {
                    // Edit time 0 asks for a shared project; one the server lacks is left out.
                    if (Time(asked, Edited) != 0)
                    {
                        projects.Add(Status(uuid, PUSH_ALL));
                    }
                    continue;
                }
                projects.Add(held.Scope == c.Scope ? WithUsers(Project(asked, held.Data), held) : ReadOnlyCopy(c, held));
            }
            foreach (var held in Store.S.Projects.Where(p => !named.Contains(p.UUID) && !p.IsDeleted && c.Sees(p)))
            {
                projects.Add(WithUsers(Pull(held.Data), held));
            }

            var mixes = body["mixes"] == null ? new JArray()
                : Flat(body["mixes"], Store.S.Mixes.Where(m => m.Scope == c.Scope), Store.MixById, c);
            return new JObject
            {
                ["projects_diff"] = projects,
                ["thresholds_diff"] = Flat(body["thresholds"], Store.S.Thresholds.Where(t => t.Scope == c.Scope), uuid => Store.S.Thresholds.FirstOrDefault(t => t.UUID == uuid)?.Data),
                ["mixes_diff"] = mixes,
                ["approved_mixes"] = c.Company == null ? new JArray() : new JArray(Http.ApprovedMixes(c.Company.UUID).OfType<JObject>().Select(Pull)),
                ["more"] = false
            };
        }

        /// <summary>A pulled project lists the company users who see it (platform_users).</summary>
        static JObject WithUsers(JObject answer, Record held)
        {
            if ((int?)answer["sync_status"] == PULL)
            {
                answer["platform_users"] = new JArray(Store.S.Memberships.Where(m => Store.MemberSees(m, held)).Select(m => m.UserUUID));
            }
            return answer;
        }

        /// <summary>
        /// A project named from outside its scope (a shared one) comes whole as PULL, read-only and
        /// in the caller's company (none for a device or a user without one), so nothing is pushed to it.
        /// </summary>
        static JObject ReadOnlyCopy(Call c, Record held)
        {
            var answer = Pull(held.Data);
            answer["company_uuid"] = c.Company?.UUID;
            answer["is_readonly"] = true;
            return answer;
        }

        static JObject Project(JObject asked, JObject held)
        {
            int status = Compare(Time(asked, Edited), Time(held, Edited));
            if (status == ALREADY_SYNC && (string)asked["sections_hash"] == SectionsHash(held))
            {
                return Status(held["uuid"], ALREADY_SYNC_ALL);
            }
            var sections = Children(asked["sections"], held["sections"], Section, a => Status(a["uuid"], PUSH_ALL), false);
            if (status == ALREADY_SYNC && sections.Count == 0)
            {
                return Status(held["uuid"], ALREADY_SYNC_ALL);
            }
            var answer = status == PULL ? Fields(held, "sections") : new JObject { ["uuid"] = held["uuid"] };
            answer["sync_status"] = status;
            answer["sections"] = sections;
            return answer;
        }

        static JObject Section(JObject asked, JObject held)
        {
            int status = Compare(Time(asked, Edited), Time(held, Edited));
            if (status == ALREADY_SYNC && (string)asked["sensors_hash"] == SensorsHash(held))
            {
                return Status(held["uuid"], ALREADY_SYNC_ALL);
            }
            var sensors = Children(asked["sensors"], held["sensors"], Sensor, a => Status(a["uuid"], SensorStatus(PUSH, PUSH)), true);
            if (status == ALREADY_SYNC && sensors.Count == 0)
            {
                return Status(held["uuid"], ALREADY_SYNC_ALL);
            }
            var answer = status == PULL ? Fields(held, "sensors") : new JObject { ["uuid"] = held["uuid"] };
            answer["sync_status"] = status;
            answer["sensors"] = sensors;
            return answer;
        }

        /// <summary>Settings by edit time, readings by data time; null when both are the same.</summary>
        static JObject Sensor(JObject asked, JObject held)
        {
            int edit = Compare(Time(asked, Edited), Time(held, Edited));
            int data = Compare(Time(asked, DataUpdated), Time(held, DataUpdated));
            if (edit == ALREADY_SYNC && data == ALREADY_SYNC)
            {
                return null;
            }
            var answer = edit == PULL ? Fields(held, DataKeys) : new JObject { ["uuid"] = held["uuid"] };
            if (data == PULL)
            {
                foreach (var key in DataKeys)
                {
                    answer[key] = held[key]?.DeepClone();
                }
            }
            else if (edit == PULL)
            {
                // The settings copy must not set back the app's newer reading time.
                answer[DataUpdated] = Time(asked, DataUpdated);
            }
            answer["sync_status"] = SensorStatus(data, edit);
            return answer;
        }

        /// <summary>
        /// The app's children compared with the server's (missing on the server: the missing
        /// answer), then the server's other children, not deleted, as PULL.
        /// </summary>
        static JArray Children(JToken askedList, JToken heldList, Func<JObject, JObject, JObject> compare, Func<JObject, JObject> missing, bool sensors)
        {
            var answer = new JArray();
            var held = Items(heldList).ToList();
            var named = new HashSet<string>();
            foreach (var asked in Items(askedList))
            {
                named.Add((string)asked["uuid"]);
                var match = held.FirstOrDefault(h => (string)h["uuid"] == (string)asked["uuid"]);
                var item = match == null ? missing(asked) : compare(asked, match);
                if (item != null)
                {
                    answer.Add(item);
                }
            }
            foreach (var other in held.Where(h => !named.Contains((string)h["uuid"]) && !IsDeleted(h)))
            {
                answer.Add(Pull(other, sensors));
            }
            return answer;
        }

        /// <summary>
        /// Thresholds and mixes: one level, by edit time. Given the caller, a record named from
        /// another company (a shared mix) comes whole as PULL in the caller's company, so nothing is pushed to it.
        /// </summary>
        static JArray Flat(JToken askedList, IEnumerable<Record> visible, Func<string, JObject> find, Call c = null)
        {
            var answer = new JArray();
            var named = new HashSet<string>();
            foreach (var asked in Items(askedList))
            {
                var uuid = (string)asked["uuid"];
                named.Add(uuid);
                var held = find(uuid);
                if (c != null && held != null && ((string)held["company_uuid"] ?? "") != (c.Company?.UUID ?? ""))
                {
                    var copy = Pull(held);
                    copy["company_uuid"] = c.Company?.UUID ?? "";
                    answer.Add(copy);
                    continue;
                }
                int status = held == null ? PUSH : Compare(Time(asked, Edited), Time(held, Edited));
                if (status == PULL)
                {
                    answer.Add(Pull(held));
                }
                else if (status == PUSH && (held != null || Time(asked, Edited) != 0))
                {
                    answer.Add(Status(uuid, PUSH));
                }
            }
            foreach (var held in visible.Where(r => !named.Contains(r.UUID) && !r.IsDeleted))
            {
                answer.Add(Pull(held.Data));
            }
            return answer;
        }

        #endregion

        #region sync/response

        static readonly JObject Defaults = new JObject { ["is_deleted"] = false };
        // The app leaves these out when they hold their default (is_archived and is_demo: true).
        static readonly JObject ProjectDefaults = new JObject { ["is_deleted"] = false, ["is_archived"] = true, ["is_demo"] = true, ["is_readonly"] = false };
        static readonly JObject DemoDefaults = new JObject { ["is_deleted"] = false, ["is_demo"] = true };

        static bool IsPush(JToken item) => (int?)item["sync_status"] is PUSH or PUSH_ALL;

        /// <summary>
        /// The record takes the pushed fields (a field left out takes its default); the kept keys
        /// (children and server-side values) stay.
        /// </summary>
        static void Replace(JObject record, JObject pushed, JObject defaults, params string[] keep)
        {
            foreach (var prop in record.Properties().Where(p => !keep.Contains(p.Name)).ToList())
            {
                prop.Remove();
            }
            foreach (var prop in defaults.Properties().Concat(pushed.Properties()))
            {
                if (prop.Name != "sync_status" && !ChildKeys.Contains(prop.Name))
                {
                    record[prop.Name] = prop.Value.DeepClone();
                }
            }
        }

        /// <summary>The child with this UUID in record[key], added when missing.</summary>
        static JObject Child(JObject record, string key, JToken uuid, string childKey)
        {
            if (record[key] is not JArray list)
            {
                record[key] = list = new JArray();
            }
            var child = Items(list).FirstOrDefault(x => (string)x["uuid"] == (string)uuid);
            if (child == null)
            {
                child = new JObject { ["uuid"] = uuid };
                if (childKey != null)
                {
                    child[childKey] = new JArray();
                }
                list.Add(child);
            }
            return child;
        }

        /// <summary>SyncResponse: stores the pushed projects (sections, sensors), thresholds and mixes.</summary>
        public static JObject Push(Call c, JObject body)
        {
            int projects = 0, thresholds = 0, mixes = 0;
            foreach (var pushed in Items(body["projects"]).Where(p => (string)p["uuid"] != null))
            {
                var record = Store.ProjectById((string)pushed["uuid"]);
                if (record == null)
                {
                    record = new Record { Scope = c.Scope, CreatedBy = c.User?.UUID, Data = new JObject { ["uuid"] = pushed["uuid"], ["company_uuid"] = c.Company?.UUID, ["sections"] = new JArray() } };
                    Store.S.Projects.Add(record);
                    foreach (var m in Store.S.Memberships.Where(m => m.CompanyUUID == record.Scope && m.AddToNewProjects && !m.AllProjects && !m.Projects.Contains(record.UUID)))
                    {
                        m.Projects.Add(record.UUID);
                    }
                }
                if (IsPush(pushed))
                {
                    Replace(record.Data, pushed, ProjectDefaults, "sections", "company_uuid");
                }
                foreach (var pushedSection in Items(pushed["sections"]))
                {
                    var section = Child(record.Data, "sections", pushedSection["uuid"], "sensors");
                    if (IsPush(pushedSection))
                    {
                        Replace(section, pushedSection, Defaults, "sensors", "threshold_uuid", "mix_uuid");
                    }
                    foreach (var pushedSensor in Items(pushedSection["sensors"]))
                    {
                        var sensor = Child(section, "sensors", pushedSensor["uuid"], null);
                        var status = pushedSensor["sync_status"];
                        if ((int?)status?["edit"] == PUSH)
                        {
                            Replace(sensor, pushedSensor, Defaults, DataKeys.Append("type").ToArray());
                        }
                        if ((int?)status?["data"] == PUSH)
                        {
                            foreach (var key in DataKeys.Append("start_time_at_timestamp").Where(k => pushedSensor[k] != null))
                            {
                                sensor[key] = pushedSensor[key].DeepClone();
                            }
                        }
                    }
                }
                projects++;
            }
            thresholds = StoreFlat(c, body["thresholds"], Store.S.Thresholds);
            mixes = StoreFlat(c, body["mixes"], Store.S.Mixes);
            return new JObject { ["projects"] = projects, ["thresholds"] = thresholds, ["mixes"] = mixes };
        }

        static int StoreFlat(Call c, JToken pushedList, List<Record> records)
        {
            int count = 0;
            foreach (var pushed in Items(pushedList).Where(x => (int?)x["sync_status"] == PUSH && (string)x["uuid"] != null))
            {
                var record = records.FirstOrDefault(r => r.UUID == (string)pushed["uuid"]);
                if (record == null)
                {
                    record = new Record { Scope = c.Scope, CreatedBy = c.User?.UUID, Data = new JObject { ["company_uuid"] = c.Company?.UUID ?? "" } };
                    records.Add(record);
                }
                Replace(record.Data, pushed, DemoDefaults, "company_uuid");
                count++;
            }
            return count;
        }

        #endregion

        #region sync/producer

        /// <summary>
        /// SyncProducerRequest → SyncProducerRequestResult. Producers, plants and mixes the app
        /// lacks or holds older come as PULL; the rest as ALREADY_SYNC(_ALL). The query flags
        /// no-producer-pull, no-plant, no-mix-pull and no-logo leave those parts out.
        /// </summary>
        public static JObject Producers(JObject body, IQueryCollection query)
        {
            bool noProducer = query.ContainsKey("no-producer-pull"), noPlant = query.ContainsKey("no-plant"),
                noMix = query.ContainsKey("no-mix-pull"), noLogo = query.ContainsKey("no-logo");
            var asked = Items(body["producers"]).GroupBy(p => (string)p["uuid"]).ToDictionary(g => g.Key ?? "", g => g.First());
            var answer = new JArray();
            foreach (var held in Store.S.Producers)
            {
                asked.TryGetValue((string)held["uuid"] ?? "", out var app);
                JObject producer;
                if (app == null)
                {
                    if (IsDeleted(held))
                    {
                        continue;
                    }
                    producer = Pull(held);
                }
                else
                {
                    bool newer = Time(held, Edited) > Time(app, Edited);
                    if (!newer && (string)app["plants_hash"] == PlantsHash(held))
                    {
                        answer.Add(Status(held["uuid"], ALREADY_SYNC_ALL));
                        continue;
                    }
                    producer = newer && !noProducer ? Fields(held, "plants") : new JObject { ["uuid"] = held["uuid"] };
                    producer["sync_status"] = newer && !noProducer ? PULL : ALREADY_SYNC;
                    producer["plants"] = Plants(app, held);
                }
                producer.Remove("company_uuid");
                if (noLogo)
                {
                    producer.Remove("logo");
                }
                if (noPlant)
                {
                    producer["plants"] = new JArray();
                }
                if (noMix)
                {
                    foreach (var plant in Items(producer["plants"]))
                    {
                        plant["mixes"] = new JArray();
                    }
                }
                answer.Add(producer);
            }
            return new JObject { ["producers_diff"] = answer };
        }

        static JArray Plants(JObject app, JObject held)
        {
            var answer = new JArray();
            foreach (var plant in Items(held["plants"]))
            {
                var appPlant = Items(app["plants"]).FirstOrDefault(p => (string)p["uuid"] == (string)plant["uuid"]);
                if (appPlant == null)
                {
                    if (!IsDeleted(plant))
                    {
                        answer.Add(Pull(plant));
                    }
                    continue;
                }
                bool newer = Time(plant, Edited) > Time(appPlant, Edited);
                if (!newer && (string)appPlant["mixes_hash"] == MixesHash(plant))
                {
                    continue;
                }
                var item = newer ? Fields(plant, "mixes") : new JObject { ["uuid"] = plant["uuid"] };
                item["sync_status"] = newer ? PULL : ALREADY_SYNC;
                item["mixes"] = new JArray(Items(plant["mixes"])
                    .Where(m => Items(appPlant["mixes"]).FirstOrDefault(a => (string)a["uuid"] == (string)m["uuid"]) is var a
                        && (a == null ? !IsDeleted(m) : Time(m, Edited) > Time(a, Edited)))
                    .Select(Pull));
                answer.Add(item);
            }
            return answer;
        }

        #endregion
    }
}
