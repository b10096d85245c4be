/*
 * Persists app settings through LocalStorage behind a lazily created singleton, and reads always
 * go back to storage because the object caches nothing. The string stored under KeyEnvironment
 * selects which key family the per-environment properties use: Production, T (the Testing keys), D
 * (the Staging keys), Dynamic or Local, with the Production key as the read fallback. Each setter
 * saves and then calls LocalStorage.Commit, so an assignment is written through at once.
 * MigrateToNewStorage copies a fixed set of Production values out of the previous storage a single
 * time and records that it did so. Creating the singleton stores Production as the environment
 * when none is stored.
 */
using System.Collections.Generic;
using Core.Utility.Custom;
using Core.Utility.Services;

namespace Core.Utility.Properties
{
    /// <summary>
    /// Derives from ObservableObject, yet SR3TutorialPreferences is the only property here that
    /// raises a change notification.
    /// </summary>
    public class AppProperties : ObservableObject
    {
        #region Keys
        /// <summary>
        /// The key strings are the identity of stored values: changing one leaves data saved under
        /// the old string unread. The Production family is also the read fallback for unrecognised
        /// environments, and five of its keys are the ones MigrateToNewStorage copies.
        /// </summary>
        private const string KeyProductionIsTermAndConditionAccepted = "Core.Utility.AppProperties.KeyProductionIsTermAndConditionAccepted";
        private const string KeyProductionIsLoginSkipped = "Core.Utility.AppProperties.KeyProductionIsLoginSkipped";
        private const string KeyProductionIsTutorialViewed = "Core.Utility.AppProperties.KeyProductionIsTutorialViewed";
        private const string KeyProductionIsLoginTransferred = "Core.Utility.AppProperties.KeyProductionIsLoginTransferred";
        private const string KeyProductionNeedDBMigrationV1ToV2 = "Core.Utility.AppProperties.KeyProductionNeedDBMigrationV1ToV2";
        private const string KeyProductionBackupRealmPathV1ToV2 = "Core.Utility.AppProperties.KeyProductionBackupRealmPathV1ToV2";
        private const string KeyProductionIsMigratedStorage = "Core.Utility.AppProperties.KeyProductionIsMigratedStorage";
        private const string KeyProductionIsAIEnabled = "Core.Utility.AppProperties.KeyProductionIsAIEnabled";

        /// <summary>
        /// The Staging family is selected by the environment value D, not by a value spelled
        /// Staging.
        /// </summary>
        private const string KeyStagingIsTermAndConditionAccepted = "Core.Utility.AppProperties.KeyStagingIsTermAndConditionAccepted";
        private const string KeyStagingIsTutorialViewed = "Core.Utility.AppProperties.KeyStagingIsTutorialViewed";
        private const string KeyStagingIsLoginTransferred = "Core.Utility.AppProperties.KeyStagingIsLoginTransferred";
        private const string KeyStagingNeedDBMigrationV1ToV2 = "Core.Utility.AppProperties.KeyStagingNeedDBMigrationV1ToV2";
        private const string KeyStagingBackupRealmPathV1ToV2 = "Core.Utility.AppProperties.KeyStagingBackupRealmPathV1ToV2";
        private const string KeyStagingIsAIEnabled = "Core.Utility.AppProperties.KeyStagingIsAIEnabled";

        /// <summary>
        /// The Testing family is selected by the environment value T.
        /// </summary>
        private const string KeyTestingIsTermAndConditionAccepted = "Core.Utility.AppProperties.KeyTestingIsTermAndConditionAccepted";
        private const string KeyTestingIsTutorialViewed = "Core.Utility.AppProperties.KeyTestingIsTutorialViewed";
        private const string KeyTestingIsLoginTransferred = "Core.Utility.AppProperties.KeyTestingIsLoginTransferred";
        private const string KeyTestingNeedDBMigrationV1ToV2 = "Core.Utility.AppProperties.KeyTestingNeedDBMigrationV1ToV2";
        private const string KeyTestingBackupRealmPathV1ToV2 = "Core.Utility.AppProperties.KeyTestingBackupRealmPathV1ToV2";
        private const string KeyTestingIsAIEnabled = "Core.Utility.AppProperties.KeyTestingIsAIEnabled";

        // Local keys
        private const string KeyLocalIsTermAndConditionAccepted = "Core.Utility.AppProperties.KeyLocalIsTermAndConditionAccepted";
        private const string KeyLocalIsTutorialViewed = "Core.Utility.AppProperties.KeyLocalIsTutorialViewed";
        private const string KeyLocalIsLoginTransferred = "Core.Utility.AppProperties.KeyLocalIsLoginTransferred";
        /// <summary>
        /// Has no per-environment variants; LocalApiBaseUrl reads it, and both the Local server URL
        /// and the Dynamic forgot-password link are built from it.
        /// </summary>
        private const string KeyLocalApiBaseUrl = "Core.Utility.AppProperties.KeyLocalApiBaseUrl";
        private const string KeyLocalIsAIEnabled = "Core.Utility.AppProperties.KeyLocalIsAIEnabled";

        // Dynamic keys
        private const string KeyDynamicIsTermAndConditionAccepted = "Core.Utility.AppProperties.KeyDynamicIsTermAndConditionAccepted";
        private const string KeyDynamicIsTutorialViewed = "Core.Utility.AppProperties.KeyDynamicIsTutorialViewed";
        private const string KeyDynamicIsLoginTransferred = "Core.Utility.AppProperties.KeyDynamicIsLoginTransferred";
        private const string KeyDynamicNeedDBMigrationV1ToV2 = "Core.Utility.AppProperties.KeyDynamicNeedDBMigrationV1ToV2";
        private const string KeyDynamicBackupRealmPathV1ToV2 = "Core.Utility.AppProperties.KeyDynamicBackupRealmPathV1ToV2";
        /// <summary>
        /// Used unchanged as the whole Dynamic server base URL, unlike the Local value, which gets
        /// a scheme and port added around it.
        /// </summary>
        private const string KeyDynamicApiBaseUrl = "Core.Utility.AppProperties.KeyDynamicApiBaseUrl";
        private const string KeyDynamicIsAIEnabled = "Core.Utility.AppProperties.KeyDynamicIsAIEnabled";

        /// <summary>
        /// These keys are shared by all environments, so switching Environment does not change what
        /// their properties return.
        /// </summary>
        private const string KeyEnvironment = "Core.Utility.AppProperties.KeyEnvironment";
        private const string KeySensorType = "Core.Utility.AppProperties.KeySensorType";
        private const string KeyBoosterMacAddress = "Core.Utility.AppProperties.KeyBoosterMacAddress";
        private const string KeyIsLoginShow = "Core.Utility.AppProperties.KeyIsLoginShow";
        private const string KeyIsLoggedOut = "Core.Utility.AppProperties.KeyIsLoggedOut";
        private const string KeySR3TutorialPreferences = "Core.Utility.AppProperties.KeySR3TutorialPreferences";
        private const string KeyIsSmartHubEnabled = "Core.Utility.AppProperties.KeyIsSmartHubEnabled";
        private const string KeySortPreferences = "Core.Utility.AppProperties.KeySortPreferences";

        private const string KeyOwnerShowNotification = "Core.Utility.AppProperties.KeyOwnerShowNotification";
        private const string KeyCompanyHasOnlyOwner = "Core.Utility.AppProperties.KeyCompanyHasOnlyOwner";
        private const string KeyOwnerNotificationDisplayed = "Core.Utility.AppProperties.KeyOwnerNotificationDisplayed";
        private const string KeySmartHubInterval = "Core.Utility.AppProperties.KeySmartHubInterval";

        /// <summary>
        /// The feedback-dialog pair is likewise global rather than per environment.
        /// </summary>
        private const string KeyIsFeedbackDialogAlreadyShownToUser = "Core.Utility.AppProperties.KeyIsFeedbackDialogAlreadyShownToUser";
        private const string KeyNumFeedbackDialogDownloadedSensors = "Core.Utility.AppProperties.KeyNumFeedbackDialogDownloadedSensors";

        private const string KeyIsGradientEnabled = "Core.Utility.AppProperties.KeyIsGradientEnabled";
        private const string KeyFloorPlanZoomLevel = "Core.Utility.AppProperties.KeyFloorPlanZoomLevel";
        private const string KeySensorsListActiveTabIndex = "Core.Utility.AppProperties.KeySensorsListActiveTabIndex";
        #endregion

        #region Singleton
        /// <summary>
        /// volatile keeps the unlocked first check in Instance() from seeing a reference to an
        /// object that is not yet fully published.
        /// </summary>
        private static volatile AppProperties _instance;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Stored under a Production-prefixed key in every environment, so the migration flag is
        /// one per install, whatever environment is current.
        /// </summary>
        private bool IsMigratedStorage
        {
            get
            {
                return LocalStorage.GetBool(KeyProductionIsMigratedStorage);
            }
            set
            {
                LocalStorage.Save(KeyProductionIsMigratedStorage, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Copies only when the previous storage still holds a Production terms-accepted value and
        /// the flag is not yet set; if either condition fails, the call does nothing. Only the five
        /// Production keys listed are moved, and null old values are skipped so they do not
        /// overwrite anything already in the new storage. The loop saves without committing; the
        /// Commit comes from the IsMigratedStorage setter at the end. An exception inside the loop
        /// therefore leaves the flag unset, and the next call runs the copy again.
        /// </summary>
        public void MigrateToNewStorage()
        {
            if (LocalStorage.GetValueFromPreviousStorage(KeyProductionIsTermAndConditionAccepted) != null && !IsMigratedStorage)
            {
                List<string> keys = new List<string>();
                keys.Add(KeyProductionIsTermAndConditionAccepted);
                keys.Add(KeyProductionIsTutorialViewed);
                keys.Add(KeyProductionIsLoginTransferred);
                keys.Add(KeyProductionNeedDBMigrationV1ToV2);
                keys.Add(KeyProductionBackupRealmPathV1ToV2);

                foreach (string key in keys)
                {
                    var previousItem = LocalStorage.GetValueFromPreviousStorage(key);

                    if (previousItem != null)
                    {
                        LocalStorage.Save(key, previousItem);
                    }
                }

                IsMigratedStorage = true;
            }
        }
        #endregion

        #region Instance

        /// <summary>
        /// Writing Environment here goes straight to LocalStorage and does not call Instance(), so
        /// construction never re-enters the lock. An empty stored string counts as missing and
        /// becomes Production.
        /// </summary>
        private AppProperties()
        {
            if (string.IsNullOrEmpty(Environment))
            {
                Environment = "Production";
            }
        }

        /// <summary>
        /// Each access goes through Instance(), so the first use of Current is enough to create the
        /// singleton.
        /// </summary>
        public static AppProperties Current
        {
            get { return Instance(); }
        }

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the object exists, and the
        /// inner check stops two threads that both passed the outer one from each building an
        /// instance.
        /// </summary>
        public static AppProperties Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new AppProperties();
                    }
                }
            }

            return _instance;
        }

        #endregion

        /// <summary>
        /// The Dynamic case builds its link from LocalApiBaseUrl with http and port 8000, not from
        /// DynamicApiBaseUrl; Local and any unrecognised value get the Production link.
        /// </summary>
        public string ForgotPasswordLink
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return "https://cloud.example/auth/forget_password";
                    case "T":
                        return "https://test-cloud.example/auth/forget_password";
                    case "D":
                        return "https://dev-cloud.example/auth/forget_password";
                    case "Dynamic":
                        return "http://" + AppProperties.Instance().LocalApiBaseUrl + ":8000/auth/forgot_password";
                    default:
                        return "https://cloud.example/auth/forget_password";
                }
            }
        }

        /// <summary>
        /// Reads follow the current Environment; for example, with Environment set to D this reads
        /// KeyStagingIsTutorialViewed. An unrecognised environment reads the Production key.
        /// </summary>
        public bool IsTutorialViewed
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return LocalStorage.GetBool(KeyProductionIsTutorialViewed);
                    case "T":
                        return LocalStorage.GetBool(KeyTestingIsTutorialViewed);
                    case "D":
                        return LocalStorage.GetBool(KeyStagingIsTutorialViewed);
                    case "Dynamic":
                        return LocalStorage.GetBool(KeyDynamicIsTutorialViewed);
                    case "Local":
                        return LocalStorage.GetBool(KeyLocalIsTutorialViewed);
                    default:
                        return LocalStorage.GetBool(KeyProductionIsTutorialViewed);
                }
            }
            // The setter has no default case, so under an unrecognised environment nothing is
            // saved, Commit still runs, and the getter keeps returning the Production value.
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionIsTutorialViewed, value);
                        break;
                    case "T":
                        LocalStorage.Save(KeyTestingIsTutorialViewed, value);
                        break;
                    case "D":
                        LocalStorage.Save(KeyStagingIsTutorialViewed, value);
                        break;
                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicIsTutorialViewed, value);
                        break;
                    case "Local":
                        LocalStorage.Save(KeyLocalIsTutorialViewed, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Same environment mapping as IsTutorialViewed. Its Production key is also the one whose
        /// presence in the previous storage lets MigrateToNewStorage run.
        /// </summary>
        public bool IsTermAndConditionAccepted
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return LocalStorage.GetBool(KeyProductionIsTermAndConditionAccepted);
                    case "T":
                        return LocalStorage.GetBool(KeyTestingIsTermAndConditionAccepted);
                    case "D":
                        return LocalStorage.GetBool(KeyStagingIsTermAndConditionAccepted);
                    case "Dynamic":
                        return LocalStorage.GetBool(KeyDynamicIsTermAndConditionAccepted);
                    case "Local":
                        return LocalStorage.GetBool(KeyLocalIsTermAndConditionAccepted);
                    default:
                        return LocalStorage.GetBool(KeyProductionIsTermAndConditionAccepted);
                }
            }
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionIsTermAndConditionAccepted, value);
                        break;
                    case "T":
                        LocalStorage.Save(KeyTestingIsTermAndConditionAccepted, value);
                        break;
                    case "D":
                        LocalStorage.Save(KeyStagingIsTermAndConditionAccepted, value);
                        break;
                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicIsTermAndConditionAccepted, value);
                        break;
                    case "Local":
                        LocalStorage.Save(KeyLocalIsTermAndConditionAccepted, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Same mapping as IsTutorialViewed, including the Production fallback on reads and no
        /// write under an unrecognised environment.
        /// </summary>
        public bool IsLoginTransferred
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return LocalStorage.GetBool(KeyProductionIsLoginTransferred);
                    case "T":
                        return LocalStorage.GetBool(KeyTestingIsLoginTransferred);
                    case "D":
                        return LocalStorage.GetBool(KeyStagingIsLoginTransferred);
                    case "Dynamic":
                        return LocalStorage.GetBool(KeyDynamicIsLoginTransferred);
                    case "Local":
                        return LocalStorage.GetBool(KeyLocalIsLoginTransferred);
                    default:
                        return LocalStorage.GetBool(KeyProductionIsLoginTransferred);
                }
            }
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionIsLoginTransferred, value);
                        break;
                    case "T":
                        LocalStorage.Save(KeyTestingIsLoginTransferred, value);
                        break;
                    case "D":
                        LocalStorage.Save(KeyStagingIsLoginTransferred, value);
                        break;
                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicIsLoginTransferred, value);
                        break;
                    case "Local":
                        LocalStorage.Save(KeyLocalIsLoginTransferred, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// There is no Local case: with Environment set to Local, reads come from the Production
        /// key and writes are dropped, though Commit is still called.
        /// </summary>
        public bool NeedDBMigrationV1ToV2
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return LocalStorage.GetBool(KeyProductionNeedDBMigrationV1ToV2);
                    case "T":
                        return LocalStorage.GetBool(KeyTestingNeedDBMigrationV1ToV2);
                    case "D":
                        return LocalStorage.GetBool(KeyStagingNeedDBMigrationV1ToV2);
                    case "Dynamic":
                        return LocalStorage.GetBool(KeyDynamicNeedDBMigrationV1ToV2);
                    default:
                        return LocalStorage.GetBool(KeyProductionNeedDBMigrationV1ToV2);
                }
            }
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionNeedDBMigrationV1ToV2, value);
                        break;
                    case "T":
                        LocalStorage.Save(KeyTestingNeedDBMigrationV1ToV2, value);
                        break;
                    case "D":
                        LocalStorage.Save(KeyStagingNeedDBMigrationV1ToV2, value);
                        break;
                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicNeedDBMigrationV1ToV2, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Mapped like NeedDBMigrationV1ToV2, so Local also reads the Production path. What comes
        /// back for a missing key is whatever LocalStorage.GetString returns.
        /// </summary>
        public string BackupRealmPathV1ToV2
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return LocalStorage.GetString(KeyProductionBackupRealmPathV1ToV2);
                    case "T":
                        return LocalStorage.GetString(KeyTestingBackupRealmPathV1ToV2);
                    case "D":
                        return LocalStorage.GetString(KeyStagingBackupRealmPathV1ToV2);
                    case "Dynamic":
                        return LocalStorage.GetString(KeyDynamicBackupRealmPathV1ToV2);
                    default:
                        return LocalStorage.GetString(KeyProductionBackupRealmPathV1ToV2);
                }
            }
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionBackupRealmPathV1ToV2, value);
                        break;
                    case "T":
                        LocalStorage.Save(KeyTestingBackupRealmPathV1ToV2, value);
                        break;
                    case "D":
                        LocalStorage.Save(KeyStagingBackupRealmPathV1ToV2, value);
                        break;
                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicBackupRealmPathV1ToV2, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Global across environments; for a missing key the value is whatever LocalStorage.GetInt
        /// returns.
        /// </summary>
        public int SensorType
        {
            get
            {
                return  LocalStorage.GetInt(KeySensorType);
            }
            set
            {
                LocalStorage.Save(KeySensorType, value);
                LocalStorage.Commit();
            }
        }

        public bool IsLoginShow
        {
            get
            {
                return LocalStorage.GetBool(KeyIsLoginShow);
            }
            set
            {
                LocalStorage.Save(KeyIsLoginShow, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// A plain flag kept apart from IsLoginShow; neither is split by environment.
        /// </summary>
        public bool IsLoggedOut
        {
            get
            {
                return LocalStorage.GetBool(KeyIsLoggedOut);
            }
            set
            {
                LocalStorage.Save(KeyIsLoggedOut, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// The setter saves, commits and then raises PropertyChanged with this property's name. It
        /// is the only setter in the class that notifies, so bindings to the other properties are
        /// not refreshed when they change.
        /// </summary>
        public List<int> SR3TutorialPreferences
        {
            get
            {
                return LocalStorage.GetListIntFromPreferences(KeySR3TutorialPreferences);
            }
            set
            {
                LocalStorage.Save(KeySR3TutorialPreferences, value);
                LocalStorage.Commit();

                OnPropertyChanged("SR3TutorialPreferences");
            }
        }

        /// <summary>
        /// Read from storage on every access, so assigning it immediately redirects every
        /// per-environment property here and the URLs built in PropertyGenerator. The values the
        /// switches recognise are Production, T, D, Dynamic and Local.
        /// </summary>
        public string Environment
        {
            get
            {
                return LocalStorage.GetString(KeyEnvironment);
            }
            set
            {
                LocalStorage.Save(KeyEnvironment, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Stored as a plain int; what each number means is left to the callers.
        /// </summary>
        public int SortPreferences
        {
            get
            {
                return LocalStorage.GetInt(KeySortPreferences);
            }
            set
            {
                LocalStorage.Save(KeySortPreferences, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Kept as a string rather than a number, so callers parse and format it themselves.
        /// </summary>
        public string FloorPlanZoomLevel
        {
            get
            {
                return LocalStorage.GetString(KeyFloorPlanZoomLevel);
            }
            set
            {
                LocalStorage.Save(KeyFloorPlanZoomLevel, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Expected to hold only a host, because both the Local server URL and the Dynamic
        /// forgot-password link add http and port 8000 around it.
        /// </summary>
        public string LocalApiBaseUrl
        {
            get
            {
                return LocalStorage.GetString(KeyLocalApiBaseUrl);
            }
            set
            {
                LocalStorage.Save(KeyLocalApiBaseUrl, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// GetServerURL uses it as the entire Dynamic base URL, so it must include its own scheme
        /// and trailing slash for the paths appended to it.
        /// </summary>
        public string DynamicApiBaseUrl
        {
            get
            {
                return LocalStorage.GetString(KeyDynamicApiBaseUrl);
            }
            set
            {
                LocalStorage.Save(KeyDynamicApiBaseUrl, value);
                LocalStorage.Commit();
            }
        }

        public bool IsSmartHubEnabled
        {
            get
            {
                return LocalStorage.GetBool(KeyIsSmartHubEnabled);
            }
            set
            {
                LocalStorage.Save(KeyIsSmartHubEnabled, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// An absent key gives 120000 instead of GetInt's missing-key value. The check uses
        /// Contains, not the value, so a stored 0 is returned as 0.
        /// </summary>
        public int SmartHubInterval
        {
            get
            {
                if (!LocalStorage.Contains(KeySmartHubInterval))
                {
                    return 120000;
                }
                return LocalStorage.GetInt(KeySmartHubInterval);
            }
            set
            {
                LocalStorage.Save(KeySmartHubInterval, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Defaults to true in every environment until a value is stored; the Contains check lets
        /// an explicit false win. For example, a fresh install in T returns true; after IsAIEnabled
        /// = false in T it returns false, while Production still returns true.
        /// </summary>
        public bool IsAIEnabled
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        if (!LocalStorage.Contains(KeyProductionIsAIEnabled))
                        {
                            return true;
                        }

                        return LocalStorage.GetBool(KeyProductionIsAIEnabled);
                    case "T":
                        if (!LocalStorage.Contains(KeyTestingIsAIEnabled))
                        {
                            return true;
                        }

                        return LocalStorage.GetBool(KeyTestingIsAIEnabled);
                    case "D":
                        if (!LocalStorage.Contains(KeyStagingIsAIEnabled))
                        {
                            return true;
                        }

                        return LocalStorage.GetBool(KeyStagingIsAIEnabled);
                    case "Dynamic":
                        if (!LocalStorage.Contains(KeyDynamicIsAIEnabled))
                        {
                            return true;
                        }

                        return LocalStorage.GetBool(KeyDynamicIsAIEnabled);
                    case "Local":
                        if (!LocalStorage.Contains(KeyLocalIsAIEnabled))
                        {
                            return true;
                        }

                        return LocalStorage.GetBool(KeyLocalIsAIEnabled);
                    default:
                        if (!LocalStorage.Contains(KeyProductionIsAIEnabled))
                        {
                            return true;
                        }

                        return LocalStorage.GetBool(KeyProductionIsAIEnabled);
                }
            }
            // No default case: under an unrecognised environment nothing is written, so reads
            // there keep falling back to the Production key and its true default.
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionIsAIEnabled, value);
                        break;
                    case "T":
                        LocalStorage.Save(KeyTestingIsAIEnabled, value);
                        break;
                    case "D":
                        LocalStorage.Save(KeyStagingIsAIEnabled, value);
                        break;
                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicIsAIEnabled, value);
                        break;
                    case "Local":
                        LocalStorage.Save(KeyLocalIsAIEnabled, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        #region Owner
        /// <summary>
        /// The owner flags are shared across environments and read as GetBool's missing-key value
        /// until first set.
        /// </summary>
        public bool OwnerShowNotification
        {
            get
            {
                return LocalStorage.GetBool(KeyOwnerShowNotification);
            }
            set
            {
                LocalStorage.Save(KeyOwnerShowNotification, value);
                LocalStorage.Commit();
            }
        }

        public bool CompanyHasOnlyOwner
        {
            get
            {
                return LocalStorage.GetBool(KeyCompanyHasOnlyOwner);
            }
            set
            {
                LocalStorage.Save(KeyCompanyHasOnlyOwner, value);
                LocalStorage.Commit();
            }
        }

        public bool OwnerNotificationDisplayed
        {
            get
            {
                return LocalStorage.GetBool(KeyOwnerNotificationDisplayed);
            }
            set
            {
                LocalStorage.Save(KeyOwnerNotificationDisplayed, value);
                LocalStorage.Commit();
            }
        }
        #endregion

        #region Feedback Dialog
        public bool IsFeedbackDialogAlreadyShownToUser
        {
            get
            {
                return LocalStorage.GetBool(KeyIsFeedbackDialogAlreadyShownToUser);
            }
            set
            {
                LocalStorage.Save(KeyIsFeedbackDialogAlreadyShownToUser, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Backed by KeyNumFeedbackDialogDownloadedSensors, whose name differs from the property's.
        /// </summary>
        public int NumDownloadedSensors
        {
            get
            {
                return LocalStorage.GetInt(KeyNumFeedbackDialogDownloadedSensors);
            }
            set
            {
                LocalStorage.Save(KeyNumFeedbackDialogDownloadedSensors, value);
                LocalStorage.Commit();
            }
        }
        #endregion

        public bool IsGradientEnabled
        {
            get
            {
                return LocalStorage.GetBool(KeyIsGradientEnabled);
            }
            set
            {
                LocalStorage.Save(KeyIsGradientEnabled, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Stored exactly as given; this class does not check its format.
        /// </summary>
        public string BoosterMacAddress
        {
            get
            {
                return LocalStorage.GetString(KeyBoosterMacAddress);
            }
            set
            {
                LocalStorage.Save(KeyBoosterMacAddress, value);
                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// The index is saved as given; any range check against the actual tabs is left to callers.
        /// </summary>
        public int SensorsListActiveTabIndex
        {
            get
            {
                return LocalStorage.GetInt(KeySensorsListActiveTabIndex);
            }
            set
            {
                LocalStorage.Save(KeySensorsListActiveTabIndex, value);
                LocalStorage.Commit();
            }
        }
    }
}
