/*
 * Opens Realm databases for the app's environments and upgrades their stored data when the schema
 * version rises. The static constructor picks platform-specific file names and builds one
 * configuration per environment. All four share the same schema version, migration callback and
 * compaction check, and GetRealmInstance and GetRealmName map an environment string onto them.
 * When Realm opens a file with an older schema, the callback runs the sensor, section, project,
 * mix and threshold steps in that order, then copies the shared _needDBMigrationV1ToV2 flag into
 * app properties. The compaction check records usage in a JSON log in local storage, and
 * BackupRealmAsync copies the current environment's file once and remembers where the copy is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Properties;
using Newtonsoft.Json;
using PCLStorage;
using Realms;
using Xamarin.Forms;
using Self = Core.DAL.DBResourceManager;
using Core.Authentication.Model;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace Core.DAL
{
    public class DBResourceManager
    {
        /// <summary>
        /// Local storage key that GetCompactLogs reads and SetCompactLogs writes; the value is the
        /// whole compaction log serialized as JSON.
        /// </summary>
        private const string KeyCompactLogs = "CompactLogs";
        /// <summary>
        /// Given to every configuration below; Realm runs the migration callback when a file's
        /// stored version is lower, so a model change needs this number raised.
        /// </summary>
        static ulong _schemeVersion = 24; // include all DB updates
        /// <summary>
        /// Set once in the static constructor; the three remote environments use different names on
        /// Android than on other platforms.
        /// </summary>
        static string _productionRealmFilename;
        static string _testingRealmFilename;
        static string _stagingRealmFilename;
        static string _localRealmFilename;

        static RealmConfiguration _productionConfig;
        static RealmConfiguration _testingConfig;
        static RealmConfiguration _stagingConfig;
        static RealmConfiguration _localConfig;

        /// <summary>
        /// Set to true by the sensor, section, mix and threshold steps when they meet version-1
        /// data. Being static, it gathers results across all steps of one callback before the
        /// callback copies it to AppProperties.
        /// </summary>
        static bool _needDBMigrationV1ToV2;

        /// <summary>
        /// Filled by the compaction check each time a configuration opens a file, whether or not
        /// compaction follows; the text looks like "12.34 M/ 200.00 M".
        /// </summary>
        public static DBCompactLogs.DBUsage DBUsageAtLaunch { get; private set; }

        /// <summary>
        /// Steps run in a fixed order and each one reads oldSchemaVersion on its own. Property
        /// writes come after the data steps.
        /// </summary>
        static RealmConfiguration.MigrationCallbackDelegate _migrationCallback = (migration, oldSchemaVersion) =>
        {
            MigrateSensors(migration, oldSchemaVersion);
            MigrateSections(migration, oldSchemaVersion);
            MigrateProjects(migration, oldSchemaVersion);
            MigrateMixes(migration, oldSchemaVersion);
            MigrateThresholds(migration, oldSchemaVersion);

            // Together with MigrateTermAndCondition, which resets the same two flags below version
            // 14, every file older than version 14 clears both flags.
            if (oldSchemaVersion < 13)
            {
                AppProperties.Instance().IsTutorialViewed = false;
                AppProperties.Instance().IsTermAndConditionAccepted = false;
            }

            // Written after every step so it includes any step that set the flag. Because the
            // field is static, a true value set earlier in the process also carries over.
            AppProperties.Instance().NeedDBMigrationV1ToV2 = _needDBMigrationV1ToV2;

            MigrateTermAndCondition(oldSchemaVersion);
        };

        // https://github.com/realm/realm-dotnet/issues/403#issuecomment-287351142
        // ShouldCompact:  https://stackoverflow.com/a/41830060

        //On Android, files starting with realm cause an exception.
        static DBResourceManager()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                _productionRealmFilename = "productionrealm.realm";
                _testingRealmFilename = "testingrealm.realm";
                _stagingRealmFilename = "stagingrealm.realm";
            }
            else
            {
                _productionRealmFilename = "production.realm";
                _testingRealmFilename = "testing.realm";
                _stagingRealmFilename = "staging.realm";
            }
            // The local file has the same name on every platform.
            _localRealmFilename = "local.realm";

            // Realm passes the file's total and used byte counts on open. Compaction happens only
            // when the file is over 100 MB and less than half of it is used. Example: total 150 MB
            // and used 60 MB gives a ratio of 0.4, so it compacts; a 90 MB file never compacts,
            // however empty it is.
            RealmConfiguration.ShouldCompactDelegate shouldCompact = (totalBytes, usedBytes) =>
            {
                DBUsageAtLaunch = new DBCompactLogs.DBUsage
                {
                    DateTime = DateTimeTool.GetLocalDateTime().ToString(),
                    Usage = $"{(usedBytes / 1024.0 / 1024.0):0.00} M/ {(totalBytes / 1024.0 / 1024.0):0.00} M"
                };

                ulong minCompactSizeInBytes = 104857600; // 100 MB in Byte
                var result = totalBytes > minCompactSizeInBytes &&
                             (double)usedBytes / (double)totalBytes < 0.50;
                if (result)
                {
                    // Sent only when compaction is chosen; the usage text travels as the name
                    // property of an analytics message.
                    MessagingCenter.Send<object, Core.Utility.Messages.Message>(typeof(Self).Name, Core.Utility.Messages.Message.KeyMessage, new Core.Utility.Messages.Message
                    {
                        Type = Core.Utility.Messages.MessageType.Analytics,
                        Text = "DBResourceManager -> Compact Realm File",
                        Properties = new Dictionary<string, string>
                        {
                            {Core.Utility.Messages.Message.KeyProperty_Name, DBUsageAtLaunch.Usage }
                        }
                    });

                    // Read-modify-write on the stored log, so each compaction appends a record to
                    // those kept from earlier launches instead of replacing them.
                    var compactLogs = GetCompactLogs();
                    compactLogs.UsageRecords.Add(DBUsageAtLaunch);
                    SetCompactLogs(compactLogs);
                }
                return result;
            };

            // Only the file name differs between these four configurations, so migration and
            // compaction behave the same for whichever environment is opened.
            _testingConfig = new RealmConfiguration(_testingRealmFilename)
            {
                SchemaVersion = _schemeVersion,
                MigrationCallback = _migrationCallback,
                ShouldCompactOnLaunch = shouldCompact
            };
            _stagingConfig = new RealmConfiguration(_stagingRealmFilename)
            {
                SchemaVersion = _schemeVersion,
                MigrationCallback = _migrationCallback,
                ShouldCompactOnLaunch = shouldCompact
            };
            _productionConfig = new RealmConfiguration(_productionRealmFilename)
            {
                SchemaVersion = _schemeVersion,
                MigrationCallback = _migrationCallback,
                ShouldCompactOnLaunch = shouldCompact
            };
            _localConfig = new RealmConfiguration(_localRealmFilename)
            {
                SchemaVersion = _schemeVersion,
                MigrationCallback = _migrationCallback,
                ShouldCompactOnLaunch = shouldCompact
            };
        }

        /// <summary>
        /// The default "Production" means "use the stored environment": the argument is swapped for
        /// AppProperties.Environment. Passing "Production" therefore does not force the production
        /// file. "T", "D" and "Local" select the testing, staging and local files, and any other
        /// value, null included, falls back to production. Example: a stored Environment of "D"
        /// opens the staging file.
        /// </summary>
        public static Realm GetRealmInstance(string environment = "Production")
        {
            if ("Production".Equals(environment))
            {
                environment = AppProperties.Instance().Environment;
            }

            switch (environment)
            {
                case "Production": return Realm.GetInstance(_productionConfig);
                case "T": return Realm.GetInstance(_testingConfig);
                case "D": return Realm.GetInstance(_stagingConfig);
                case "Local": return Realm.GetInstance(_localConfig);
                default: return Realm.GetInstance(_productionConfig);
            }
        }

        /// <summary>
        /// Same mapping as GetRealmInstance but returns the file name, so the two switches must
        /// stay in step.
        /// </summary>
        public static string GetRealmName(string environment = "Production")
        {
            if ("Production".Equals(environment))
            {
                environment = AppProperties.Instance().Environment;
            }

            switch (environment)
            {
                case "Production": return _productionRealmFilename;
                case "T": return _testingRealmFilename;
                case "D": return _stagingRealmFilename;
                case "Local": return _localRealmFilename;
                default: return _productionRealmFilename;
            }
        }

        /// <summary>
        /// The version checks are cumulative and independent. Above 10 every project is marked
        /// read, and from 20 PlacesID is cleared. Anything above 8 returns before the EditedAt
        /// reset. Example: version 21 gets both updates, then returns; version 5 skips both and
        /// reaches the reset loop.
        /// </summary>
        static void MigrateProjects(Migration migration, ulong oldSchemaVersion)
        {
            var newProjects = migration.NewRealm.All<Project>();

            if(oldSchemaVersion > 10)
            {
                // Count() is evaluated again on each pass, and each object is fetched by index so
                // it can be changed in place.
                for (var index = 0; index < newProjects.Count(); index++)
                {
                    var project = newProjects.ElementAt(index);
                    //This is a migration from an older version of db, all existing are isRead is not appropriate
                    project.IsRead = true;
                }
            }

            if (oldSchemaVersion >= 20)
            {
                for (var index = 0; index < newProjects.Count(); index++)
                {
                    var project = newProjects.ElementAt(index);
                    project.PlacesID = string.Empty;
                }
            }

            if (oldSchemaVersion > 8)
            {
                return;
            }

            var user = Account.Current;
            for (var index = 0; index < newProjects.Count(); index++)  //Hint: use for to update the element inline
            {
                var project = newProjects.ElementAt(index);
                // Only projects with empty PlatformUserUUIDs and a non-empty CompanyUUID that
                // differs, ignoring case, from the single fixed value have EditedAt set to 0.
                if (string.IsNullOrEmpty(project.PlatformUserUUIDs) && !string.IsNullOrEmpty(project.CompanyUUID) && !project.CompanyUUID.Equals("d06fd794-3cca-4385-947e-9dd30e3638b1", StringComparison.OrdinalIgnoreCase))
                {
                    // Should sync up from server.
                    project.EditedAt = 0;
                }
            }
        }

        /// <summary>
        /// Old and new sections are paired by position in their collections. Any exception is
        /// logged and swallowed, so the callback still goes on to projects, mixes and thresholds.
        /// </summary>
        static void MigrateSections(Migration migration, ulong oldSchemaVersion)
        {
            var newSections = migration.NewRealm.All<Section>();
            var oldSections = migration.OldRealm.All("Section");

            var newProjects = migration.NewRealm.All<Project>();

            try
            {
                //do nothing for none existed data structure
                if (!newSections.Any()) { return; }

                for (var index = 0; index < newSections.Count(); index++)
                {
                    dynamic oldSection = oldSections.ElementAt(index);
                    var newSection = newSections.ElementAt(index);
                    // Because of the else-if, IsRead is set only for versions of 2 and above that
                    // are also above 10. The checks for 17 and 19 and below apply regardless of
                    // this branch.
                    if (oldSchemaVersion < 2)
                    {
                        if(DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            // On Android, the version-1 section held its project as an object. It
                            // is reattached to the new project with the same UUID, through the
                            // dynamic old object.
                            var projectId = (string)oldSection.project.uuid;
                            var project = newProjects.Where(p => p.UUID == projectId).FirstOrDefault();
                            if (project != null)
                            {
                                project.Sections?.Add(newSection);
                            }
                        }
                        var imageLink = newSection.ImageLink;
                        // The flag is raised when an image link exists and does not end in ".png",
                        // ignoring case. For example, "photo.jpg" raises it and "photo.PNG" does
                        // not.
                        if (!_needDBMigrationV1ToV2 && !string.IsNullOrEmpty(imageLink) &&
                            !imageLink.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                        {
                            _needDBMigrationV1ToV2 = true;
                        }
                    }
                    else
                    if (oldSchemaVersion > 10)
                    {
                        //This is a migration from an older version of db, all existing are isRead is not appropriate
                        newSection.IsRead = true;
                    }

                    // Versions up to 17 drop the threshold and mix references; versions up to 19
                    // also drop the floor plan image.
                    if (oldSchemaVersion <= 17)
                    {
                        newSection.Section_Threshold = null;
                        newSection.Section_Mix = null;
                    }

                    if (oldSchemaVersion <= 19)
                    {
                        newSection.FloorPlanImage = null;
                    }
                }
            }
            catch (Exception e)
            {
                Core.Utility.Logger.Debug(e);
            }
        }

        /// <summary>
        /// Each sensor is paired with the old sensor at the same index. Version-1 data gets
        /// platform-specific relinking, followed by independent version checks that reset fields
        /// added in later schemas. Any exception is logged, and the remaining migration steps still
        /// run.
        /// </summary>
        static void MigrateSensors(Migration migration, ulong oldSchemaVersion)
        {
            var newSensors = migration.NewRealm.All<Sensor>();
            var oldSensors = migration.OldRealm.All("Sensor");
            var sections = migration.NewRealm.All<Section>();

            var newMixes = migration.NewRealm.All<ConcreteMix>();
            var newThresholds = migration.NewRealm.All<ParameterThreshold>();
            var newProjects = migration.NewRealm.All<Project>();

            try
            {
                //do nothing for none existed data structure
                if (!newSensors.Any()) { return; }

                for (var index = 0; index < newSensors.Count(); index++)
                {
                    dynamic oldSensor = oldSensors.ElementAt(index);
                    var newSensor = newSensors.ElementAt(index);
                    if (oldSchemaVersion < 2)
                    {
                        if(DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            var sectionId = (string)oldSensor.section?.uuid;
                            var projectUUID = (string)oldSensor.section?.project?.uuid;
                            var section = sections.Where(s => s.UUID == sectionId).FirstOrDefault();
                            if (section != null)
                            {
                                // Propagates the newest DataUpdatedAt upward: the section takes
                                // the larger of its own value and the sensor's, then the project
                                // takes the larger of its own and the section's.
                                if (section.DataUpdatedAt < newSensor.DataUpdatedAt)
                                {
                                    section.DataUpdatedAt = newSensor.DataUpdatedAt;
                                }
                                var project = newProjects.Where(p => p.UUID == projectUUID).FirstOrDefault();
                                if(project != null && project.DataUpdatedAt < section.DataUpdatedAt)
                                {
                                    project.DataUpdatedAt = section.DataUpdatedAt;
                                }
                                section.Sensors?.Add(newSensor);
                            }

                            newSensor.FirmwareVersion = (string)oldSensor.firmware_version;
                            newSensor.HardwareVersion = (string)oldSensor.hardware_version;
                            newSensor.ModelNumber = (string)oldSensor.model_number;
                            if (!string.IsNullOrEmpty(newSensor.Temperatures))
                            {
                                // Keeps only the text inside the first matching pair of square
                                // brackets, so "[20.5, 21.0]" becomes "20.5, 21.0", and no match
                                // leaves the string unchanged. Version 1 is also below 10, so this
                                // stripped text is what ToFloatList parses further down.
                                var match = Regex.Match(newSensor.Temperatures, @"\[([\d.,\s]*)\]");
                                if (match.Success)
                                {
                                    newSensor.Temperatures = match.Groups[1].Value;
                                }
                            }
                        }
                        if(DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            var sectionId = newSensor.Section?.UUID;
                            var projectUUID = newSensor.Section?.Project?.UUID;
                            var section = sections.Where(s => s.UUID == sectionId).FirstOrDefault();
                            if(section != null)
                            {
                                // On iOS the timestamp comes from the old object as a long. The
                                // project is updated only when the section was raised.
                                var dataUpdatedAt = (long)oldSensor.dataUpdatedAt;
                                var dataUpdatedAtInDateTimeComponents = newSensor.DataUpdatedAt;
                                if(section.DataUpdatedAt < dataUpdatedAt)
                                {
                                    section.DataUpdatedAt = dataUpdatedAt;
                                    var project = newProjects.Where(p => p.UUID == projectUUID).FirstOrDefault();
                                    if(project != null && project.DataUpdatedAt < dataUpdatedAt)
                                    {
                                        project.DataUpdatedAt = dataUpdatedAt;
                                    }
                                }
                            }

                            // Mix and threshold links are restored by looking up the UUIDs kept on
                            // the old object; an empty or unmatched UUID leaves the link
                            // untouched.
                            var mixUUID = (string)oldSensor.mix_uuid;
                            if (!string.IsNullOrEmpty(mixUUID))
                            {
                                var mix = newMixes.FirstOrDefault(item => item.UUID == mixUUID);
                                if(mix != null)
                                {
                                    newSensor.Mix = mix;
                                }
                            }

                            var thresholdUUID = (string)oldSensor.threshold_uuid;
                            if (!string.IsNullOrEmpty(thresholdUUID))
                            {
                                var threshold = newThresholds.FirstOrDefault(item => item.UUID == thresholdUUID);
                                if(threshold != null)
                                {
                                    newSensor.Threshold = threshold;
                                }
                            }

                            // On iOS the sensor's own timestamp is zeroed after it has been passed
                            // up to the section and project.
                            newSensor.DataUpdatedAt = 0;
                        }
                        // Every version-1 sensor gets LogInterval 30 and raises the flag. The
                        // version-15 check below can still set LogInterval to 0: a version-1
                        // sensor without firmware ends with 0 and a fresh EditedAt.
                        newSensor.LogInterval = 30;
                        _needDBMigrationV1ToV2 = true;
                    }

                    if (oldSchemaVersion <= 16)
                    {
                        newSensor.DebugBuildDate = null;
                        newSensor.DebugResetCause = null;
                        newSensor.DebugErrorCause = null;
                        newSensor.DebugResetCount = null;
                        newSensor.BatteryLevel = 0;
                    }

                    if (oldSchemaVersion <= 17)
                    {
                        newSensor.LatestStrength = null;
                        newSensor.LatestIsMaximumTemperatureLimitReached = false;
                        newSensor.IsGraphSeen = false;
                        newSensor.CurrentBodyStrengthPercentage = 0;
                        newSensor.CurrentCableStrengthPercentage = 0;
                        newSensor.Threshold_Inheritance = "1";
                        newSensor.Mix_Inheritance = "1";
                        newSensor.SensorType = 0;
                    }

                    if (oldSchemaVersion <= 18)
                    {
                        newSensor.LatestBodyStrength = null;
                    }

                    if (oldSchemaVersion <= 19)
                    {
                        newSensor.X = 0;
                        newSensor.Y = 0;
                        newSensor.IsSensorInFloorPlan = false;
                    }

                    // After converting, the strings are set to null, so the readings are held only
                    // in the new lists.
                    if (oldSchemaVersion < 10)
                    {
                        // Migrate temperature string to RealmList<RealmFloat>
                        if (!string.IsNullOrEmpty(newSensor.Temperatures))
                        {
                            var temperatures = newSensor.Temperatures.ToFloatList();
                            newSensor.SetTemperatures(temperatures);
                            newSensor.Temperatures = null;
                        }

                        // Migrate humidities string to RealmList<RealmFloat>
                        if (!string.IsNullOrEmpty(newSensor.Humidities))
                        {
                            var humidities = newSensor.Humidities.ToFloatList();
                            newSensor.SetHumidities(humidities);
                            newSensor.Humidities = null;
                        }
                    }

                    if (oldSchemaVersion > 10)
                    {
                        //This is a migration from an older version of db, all existing are isRead is not appropriate
                        newSensor.IsRead = true;
                    }

                    // EditedAt is stamped with the current UTC time in seconds.
                    if (oldSchemaVersion < 15 && string.IsNullOrEmpty(newSensor.FirmwareVersion))
                    {
                        newSensor.LogInterval = 0;
                        newSensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    }
                }
            }
            catch (Exception e)
            {
                Core.Utility.Logger.Debug(e);
            }
        }

        /// <summary>
        /// Returns early when there are no mixes. Mixes are paired with old ones by index, though
        /// only the new object is used here. The 999.999 checks apply to every version, not only to
        /// version-1 data.
        /// </summary>
        static void MigrateMixes(Migration migration, ulong oldSchemaVersion)
        {
            var newMixes = migration.NewRealm.All<ConcreteMix>();
            var oldMixes = migration.OldRealm.All("ConcreteMix");
            if (newMixes == null || newMixes.Count() == 0)
            {
                return;
            }

            for (var index = 0; index < newMixes.Count(); index++)
            {
                var oldMix = oldMixes.ElementAt(index);
                var newMix = newMixes.ElementAt(index);
                if (oldSchemaVersion < 2)
                {
                    // Only iOS changes EditedAt; Android and any other platform leave the mix as
                    // it is, but every platform raises the flag.
                    switch (Xamarin.Forms.Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            {
                                //Just to trigger a full sync down as we changed the data model (Server 1.1.x to Server 1.2.x)
                                newMix.EditedAt = 0;
                                break;
                            }
                        case Device.Android:
                            {
                                break;
                            }
                    }
                    _needDBMigrationV1ToV2 = true;
                }
                var a = newMix.A;
                var b = newMix.B;
                var datum = newMix.Datum;
                var t = newMix.T;
                var q = newMix.Q;
                // A value exactly equal to 999.999 becomes null; null and any other value are left
                // unchanged.
                if (999.999.Equals(a))
                {
                    newMix.A = null;
                }

                if (999.999.Equals(b))
                {
                    newMix.B = null;
                }

                if (999.999.Equals(t))
                {
                    newMix.T = null;
                }

                if (999.999.Equals(q))
                {
                    newMix.Q = null;
                }
            }
        }

        /// <summary>
        /// Version-1 thresholds have -12345 values set to null, and then every version has 999.999
        /// values set to null. Up to 17, defaults are added and the selection flags are derived; up
        /// to 18, the gradient flag is set. Example: a version-1 item with lower -12345, upper 30
        /// and strength 999.999 ends with only upper set. Both the strength and temperature flags
        /// are then false, and the gradient flag is true.
        /// </summary>
        static void MigrateThresholds(Migration migration, ulong oldSchemaVersion)
        {
            var newItems = migration.NewRealm.All<ParameterThreshold>();
            var oldItems = migration.OldRealm.All("ParameterThreshold");
            if (newItems == null || newItems.Count() == 0)
            {
                return;
            }

            for (var index = 0; index < newItems.Count(); index++)
            {
                var oldItem = oldItems.ElementAt(index);
                var newItem = newItems.ElementAt(index);
                if (oldSchemaVersion < 2)
                {
                    var tempLimitLower = newItem.TempLimitLower;
                    var tempLimitUpper = newItem.TempLimitUpper;
                    var strengthLimit = newItem.StrengthLimit;
                    if (-12345 == tempLimitLower)
                    {
                        newItem.TempLimitLower = null;
                    }

                    if (-12345 == tempLimitUpper)
                    {
                        newItem.TempLimitUpper = null;
                    }

                    if (-12345 == strengthLimit)
                    {
                        newItem.StrengthLimit = null;
                    }
                    _needDBMigrationV1ToV2 = true;
                }

                var temperatureLimitLower = newItem.TempLimitLower;
                var temperatureLimitUpper = newItem.TempLimitUpper;
                var strengthThreshold = newItem.StrengthLimit;
                if (999.999.Equals(temperatureLimitLower))
                {
                    newItem.TempLimitLower = null;
                }

                if (999.999.Equals(temperatureLimitUpper))
                {
                    newItem.TempLimitUpper = null;
                }

                if (999.999.Equals(strengthThreshold))
                {
                    newItem.StrengthLimit = null;
                }
                if (oldSchemaVersion <= 17)
                {
                    newItem.TargetStrengthPercent = 75; //default value
                    newItem.ExpectedHours = 72; //default value

                    // Derived after the nulling above, so values just set to null count as not
                    // selected.
                    newItem.IsStrengthSelected = newItem.StrengthLimit != null;
                    newItem.IsTemperatureSelected = newItem.TempLimitLower != null && newItem.TempLimitUpper != null;
                }
                if (oldSchemaVersion <= 18)
                {
                    // True only when the upper limit is set and the lower limit is not.
                    newItem.IsGradientThresholdSelected = newItem.TempLimitLower == null && newItem.TempLimitUpper != null;
                }
            }
        }

        /// <summary>
        /// Resets the tutorial and terms flags for any version below 14, including version 13,
        /// which the callback's own check misses.
        /// </summary>
        static void MigrateTermAndCondition(ulong oldSchemaVersion)
        {
            if (oldSchemaVersion < 14)
            {
                AppProperties.Instance().IsTutorialViewed = false;
                AppProperties.Instance().IsTermAndConditionAccepted = false;
            }
        }

        /// <summary>
        /// Runs once: any non-empty stored value, including "Never", returns true at once. A new
        /// configuration is built only to compute the path of the current environment's file. A
        /// missing file stores "Never" and counts as success. A failed copy returns false and
        /// leaves the property empty, so the next call tries again.
        /// </summary>
        public static async Task<bool> BackupRealmAsync()
        {
            var migrationDate = AppProperties.Instance().BackupRealmPathV1ToV2;
            if (!string.IsNullOrEmpty(migrationDate))
            {
                return true;
            }

            var realmFilename = GetRealmName("Production");
            var localConfig = new RealmConfiguration(realmFilename);
            var realmPath = localConfig.DatabasePath;

            var sourceFile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(realmPath).ConfigureAwait(false);
            if(sourceFile == null)
            {
                AppProperties.Instance().BackupRealmPathV1ToV2 = "Never";
                return true;
            }

            // The copy's path is stored, and GetBackupRealmFileAsync reads it back.
            var destinationFile = await FileManager.Duplicate(sourceFile).ConfigureAwait(false);
            var success = destinationFile != null;
            if (success)
            {
                var backupFilePath = destinationFile.Path;
                AppProperties.Instance().BackupRealmPathV1ToV2 = backupFilePath;
            }

            return success;
        }

        /// <summary>
        /// Returns null when no path has been stored or when it holds "Never"; otherwise it asks
        /// the file system for the stored path.
        /// </summary>
        public static async Task<IFile> GetBackupRealmFileAsync()
        {
            var backupFilePath = AppProperties.Instance().BackupRealmPathV1ToV2;
            if(backupFilePath == null || "Never".Equals(backupFilePath))
            {
                return null;
            }
            var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(backupFilePath);
            return file;
        }

        /// <summary>
        /// When nothing is stored under the key, an empty log is returned, so the compaction check
        /// can always append to it.
        /// </summary>
        public static DBCompactLogs GetCompactLogs()
        {
            if (LocalStorage.Contains(KeyCompactLogs))
            {
                var json = LocalStorage.GetString(KeyCompactLogs);
                var logs = JsonConvert.DeserializeObject<DBCompactLogs>(json);
                return logs;
            }

            return new DBCompactLogs();
        }

        /// <summary>
        /// Commit follows Save so that the log is persisted at once, even though the compaction
        /// check calls this while Realm is opening the file.
        /// </summary>
        static void SetCompactLogs(DBCompactLogs logs)
        {
            var json = JsonConvert.SerializeObject(logs);
            LocalStorage.Save(KeyCompactLogs, json);
            LocalStorage.Commit();
        }
    }
}
