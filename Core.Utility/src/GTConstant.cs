using System;
using System.Collections.Generic;

namespace Core.Utility
{
    /// <summary>
    /// Holds the app-wide settings, endpoints, response codes and navigation keys. The const
    /// members are copied into each assembly that uses them when that assembly is compiled, so a
    /// changed value only reaches a project once that project is rebuilt.
    /// </summary>
    public class GTConstant
    {
        #region Information needed for the connection between the azure server
        public const string CompanyName = "Lannelor";

        public const string AzureServerURL = "https://samplestorage.example/";
        public const string AzureAccountName = "samplestorage";

        public const string AzureAccountKey = "<AZURE_ACCOUNT_KEY>";

        //Images container or folder name in azure storage
        public const string ImageContainerProductionReferenceName = "test-images";
        public const string ImageContainerTestingReferenceName = "images";

        //Backup files container for GTSharedPreferences within Xamarin Forms top level project
        public const string BackupFileContainerXamarinReferenceName = "backup-xamarin";

        public const string AzureToken = "<AZURE_SAS_TOKEN>";
        #endregion Information needed for the connection between the azure server

        #region Information needed for the connection with the API

        //Base url of the different servers
        public const string ApiBaseUrlProduction = "https://cloud.vendor.example/";
        public const string ApiBaseUrlStage = "https://dev-cloud.vendor.example/";
        public const string ApiBaseUrlTesting = "https://test-cloud.vendor.example/";

        public const string WebUrlShare = "http://cloud.vendor.example/api/smartrock/share/";

        //Function name of the different api controller
        public const string ApiFunctionShareProject = "share";
        public const string ApiFunctionShareMix = "share_mix";
        public const string ApiFunctionValidInvitation = "valid-invite";
        public const string ApiFunctionInvalidInvitation = "invalid-invite";

        //Information needed for the connection with the api
        //Used for when requesting anonymous access
        //This client id has grant type client_credentials
        public const string ClientSecretAnonymous = "<CLIENT_SECRET_ANONYMOUS>";
        public const string ClientIDAnonymous = "<CLIENT_ID_ANONYMOUS>";
        /// <summary>
        /// "client_credentials", "password" and "refresh_token" are grant type names defined by
        /// OAuth 2.0, so they must keep this exact spelling.
        /// </summary>
        public const string GrantTypeAnonymous = "client_credentials";

        public const string Scope = "sync";

        //Used for when logging in the user
        //This client id has grant-type password
        public const string ClientSecretPassword = "<CLIENT_SECRET_PASSWORD>";
        public const string ClientIDPassword = "<CLIENT_ID_PASSWORD>";
        public const string GrantTypePassword = "password";

        public const string GrantTypeRefreshToken = "refresh_token";

        #endregion Information needed for the connection with the API

        #region Constant strings

        //Directory names
        public const string BackupDirectoryName = "Backups";
        public const string ImageDirectoryName = "images";
        public const string ReportDirectoryName = "reports";

        //Main Root Directory for the application
        public const string SmartRockRootDirectoryName = "smartrock2App";
        public const string SmartConcreteDirectoryName = "SmartConcrete";

        //Information that are used during invitation process
        public const string loadingImagePath = "";

        public const string errorImagePath = "";

        /// <summary>
        /// Each invitation result keeps its double quotes as part of the value, so it equals a JSON
        /// string token such as "3" and not the bare text 3. The list is not in numeric order (6
        /// comes before 5), so match on the digit, not the position.
        /// </summary>
        public const string userNotfoundRequestRole = "\"0\"";
        public const string userFoundInProject = "\"3\"";
        public const string userFoundInCompany = "\"4\"";
        public const string userInviteSent = "\"6\"";
        public const string userInviteAlreadySent = "\"5\"";
        public const string userFoundButNewToCompany = "\"1\"";
        public const string UserFoundAddedToCompany = "\"2\"";
        /// <summary>
        /// The same quoting rule applies here: the value includes the surrounding double quotes.
        /// </summary>
        public const string ProjectFoundInBackend = "\"Project exists in database\"";

        //Used in create company
        public const string companyEmailDoesNotExists = "\"0\"";
        /// <summary>
        /// This group reuses the quoted codes "0" and "1" from the invitation results above, so
        /// those codes only have a meaning together with the request that returned them.
        /// </summary>
        public const string companyEmailExistAndCanCreateCompany = "\"1\"";
        public const string companyDoesNotExists = "\"7\"";
        public const string companyAlreadyExists = "\"8\"";
        public const string companyEmailAlreadyExists = "\"9\"";
        public const string companyCreated = "\"10\"";
        public const string companyCreatedConfirmEmail = "\"11\"";
        public const string companyUsernameDoesNotExists = "\"12\"";
        public const string companyUsernameAlreadyExists = "\"13\"";
        public const string companyUserPasswordNotMatched = "\"14\"";

        //Mange user page, response string
        public const string InvitationResentSuccessfully = "Invitation resent successfully";
        public const string InvitationDeletedSuccessfully = "Invitation deleted successfully";
        public const string ProjectAccessGrantedSuccessfully = "Access granted";
        public const string ProjectAccessRevokedSuccessfully = "Access revoked";

        public static class ChangePasswordResponse
        {
            public const string PasswordUpdateSuccessful = "Password Updated Successfully";
            public const string IncorrectCurrentPassword = "Current password is not correct";
            public const string CurrentNewPasswordError = "New password is similar to current password";
        }

        //Default constants
        public const string DefaultStringValue = null;
        /// <summary>
        /// DefaultStringValue just above is null, not an empty string, so code that falls back to
        /// it must handle null.
        /// </summary>
        public const string DefaultStringDelimiter = ",";
        /// <summary>
        /// Placeholder numbers: whole-number defaults are 999999 and floating defaults are 999.999
        /// or -999.999, while the date-time default is 0. A real value equal to one of these cannot
        /// be told apart from the placeholder.
        /// </summary>
        public const int DefaultIntValue = 999999;
        public const long DefaultLongValue = 999999;
        public const long DefaultLongValueForDatetime = 0;
        public const float DefaultFloatValue = 999.999f;
        public const double DefaultDoubleValue = 999.999;
        public const double DefaultMinusValue = -999.999;

        //Demo Information
        public const string DemoCompanyUUID = "d06fd794-3cca-4385-947e-9dd30e3638b1";
        public const string DemoProducerUUID = "200da428-36d3-4716-924d-f1bc23e2b20f";

        //Environment text
        public const string NeverText = "Never";
        public const string ProductionText = "Production";
        /// <summary>
        /// Testing and staging are shown as the single letters "T" and "D", while production and
        /// local use full words.
        /// </summary>
        public const string TestingText = "T";
        public const string StagingText = "D";
        public const string LocalText = "Local";

        //Important text
        public const string DynamicText = "Dynamic";
        /// <summary>
        /// "DY" is the short display form of DynamicText.
        /// </summary>
        public const string DynamicTextDisplay = "DY";
        public const string ResetTransferText = "Reset Transfer";
        public const string SuccessText = "success";
        public const string FailureText = "failure";
        public const string OwnerText = "owner";
        public const string OkText = "ok";

        //Role text
        public const string AdminText = "admin";

        //Users tabs' text
        public const string PendingInviteText = "Pending Invite";
        public const string ActiveUsersText = "Active Users";
        public const string DisabledUsersText = "Disabled Users";

        //Server's display name
        public const string ProdText = "PROD";
        public const string TestText = "TEST";
        public const string DevText = "DEV";

        //Device's Kind name
        public const string SmartBooster = "SmartBooster";
        public const string NewText = "New";

        //Important Text
        public const string NoneText = "None";

        //Telemetry
        public const string ErrorText = "Error";
        public const string EventText = "Event";
        public const string AppVersionText = "App Version";
        public const string DeviceUUIDText = "Device UUID";
        public const string DeviceModelText = "Device Model";
        public const string DeviceOSText = "Device OS";
        public const string UserUUIDText = "User UUID";

        //Web Link
        public const string SignUpSmartRockLink = "https://www.vendor.example/cloud-signup/?utm_source=Direct-Contact&utm_medium=organic&utm_campaign=SmartRock-360&utm_content=CTA";
        public const string SignUpSmartConcreteLink = "https://www.vendor.example/cloud-signup/?utm_source=Direct-Contact&utm_medium=organic&utm_campaign=SmartRock-Plus-360&utm_content=CTA";

        //Application Key
        //This is the application key for all our app
        public const string SmartRockKey = "ios=<SMARTROCK_IOS_APP_SECRET>;uwp=<UWP_APP_SECRET>;android=<SMARTROCK_ANDROID_APP_SECRET>";
        public const string SmartConcreteKey = "ios=<SMARTCONCRETE_IOS_APP_SECRET>;uwp=<UWP_APP_SECRET>;android=<SMARTCONCRETE_ANDROID_APP_SECRET>";
        public const string EvraVelKey = "ios=<EVRAVEL_IOS_APP_SECRET>;uwp=<UWP_APP_SECRET>;android=<EVRAVEL_ANDROID_APP_SECRET>";

        #endregion Constant strings

        // Demo threshold uuid constant
        // this uuids are for the threshold needed for the website
        public static class DemoThresholds
        {
            // Demo 1 uuids are for the make the threshold display crack position
            // and not display safe lift off
            // Demo 1 is default file downloaded from cloud
            public const string UUID_Demo1_Wrong = "2a437a80-8d23-4672-bedc-37d79a19ff06"; //dev - staging
            // update the uuid for new threshold that is for new demo
            public const string UUID_Demo2_Wrong = "2d766af1-f58d-43c3-8b5a-c99d8f4b1ccb"; //dev - staging

            // Demo 1 uuids are for the make the threshold display safe lift off
            // and not display crack position.
            // Demo 2 is default file serve by the backend for the user in sign up flow

            //this uuid is displayed on the website
            public const string UUID_Demo1 = "5c8e9dda-7a6e-4f0d-86df-f3511f08ae2c"; //prod
            // update the uuid for new threshold that is for new demo
            public const string UUID_Demo2 = "311a6063-f036-4895-83c5-0368bf9a6b64"; //prod
        }

        #region Constant integers

        public const int DownloadedSensorForFeedbackThreshold = 10;

        //Source Software
        public const string SourceSmartRock = "0";
        /// <summary>
        /// Software sources are the strings "0" and "1", not integers, so compare them as text.
        /// </summary>
        public const string SourceSmartRockPlus = "1";

        // Store Link
        public const string SmartRockApplePlayStoreLink = "https://itunes.apple.com/ca/app/id1109061628?mt=8";
        public const string SmartRockGooglePlayStoreLink = "https://play.google.com/store/apps/details?id=com.lannelor.smartrock2";

        public const string SmartConcreteApplePlayStoreLink = "https://itunes.apple.com/ca/app/id1160840607?mt=8";
        public const string SmartConcreteGooglePlayStoreLink = "https://play.google.com/store/apps/details?id=com.lannelor.smartconcrete";

        public const string EvraVelApplePlayStoreLink = "https://itunes.apple.com/ca/app/id1047314335?mt=8";
        public const string EvraVelGooglePlayStoreLink = "https://play.google.com/store/apps/details?id=com.lannelor.evravel2";

        // Lannelor Contact Details and email
        public const string LannelorContactNumber = "+15555550100";
        public const string LannelorSupportEmailId = "support@vendor.example";
        public const string AppSupportEmailId = "appsupport@vendor.example";

        // Sentry Key
        public const string SmartRockAndroidKey = "<SENTRY_DSN_SMARTROCK_ANDROID>";
        public const string SmartRockiOSKey = "<SENTRY_DSN_SMARTROCK_IOS>";
        public const string SmartConcreteAndroidKey = "<SENTRY_DSN_SMARTCONCRETE_ANDROID>";
        public const string SmartConcreteiOSKey = "<SENTRY_DSN_SMARTCONCRETE_IOS>";

        //Those are the models that are used differently from the first model of SR3 (no firmware v1)
        public const int SmartRock3ModelNumber = 900130;

        //This list correspond to different model of SR3 and is used to know if this device model have firmware v2
        public static readonly List<int> SmartRock2Above900130 = new List<int> { 900139, 900149 };

        //This list correspond to different model of SR3 and is used to know if this device model have firmware v2
        public static readonly List<int> SmartRockWithFirmwareV2 = new List<int> { 900113, 900115 };

        //This list correspond to device model of SR3sl etc and is used to know if this device model have firmware v5
        public static readonly List<int> SmartRockWithFirmwareV5 = new List<int> { 900112, 900114 };

        public const int ConnectionTimeOut = 10000;

        public static class ACTION
        {
            public const string STARTFOREGROUND_RESCAN_ACTION = "STARTFOREGROUND_RESCAN_ACTION";
            public const string STARTFOREGROUND_ACTION = "STARTFOREGROUND_ACTION";
            public const string STOPFOREGROUND_ACTION = "STOPFOREGROUND_ACTION";
        }

        //Sensor Data Sizing
        public const int SensorMaxDataPointCapacity = 5760;

        #endregion Constant integers

        #region Custom data structures

        //Used for telling the application which page to displayed in the navigation flow
        //Flow
        public const string SensorDataPage = "ViewSensorData";
        /// <summary>
        /// Some page values end in "Page" and some do not, and a value is not always its constant's
        /// name (SensorDataPage is "ViewSensorData"), so use the constant rather than retyping the
        /// text.
        /// </summary>
        public const string AboutPage = "About";
        public const string ActiveProjectsPage = "ActiveProjects";
        public const string ArchivedProjectsPage = "ArchivedProjects";
        public const string LegalInfoPage = "LegalInfo";
        public const string LoginWebLinksPage = "LoginWebLinks";
        public const string WebLinkPage = "WebLink";
        public const string MainPage = "Main";
        public const string MasterPage = "Master";
        public const string GradientGraphPage = "GradientGraphPage";
        public const string MigrationPage = "Migration";
        public const string PlantsPage = "Plants";
        public const string ProducersPage = "Producers";
        public const string SCMixesPage = "SCMixes";
        public const string SectionsPage = "Sections";
        public const string OldSectionsPage = "OldSections";
        public const string SensorsPage = "Sensors";
        public const string SensorsScanningPage = "SensorsScanning";
        public const string SettingsPage = "Settings";
        public const string SplashPage = "Splash";
        public const string SRMixesPage = "SRMixes";
        public const string SensorPouringTimeSelectionPage = "SensorPouringTimeSelectionPage";
        public const string ThresholdsPage = "Thresholds";
        public const string NewMaturityCalibrationPage = "NewMaturityCalibration";
        public const string NewProjectPage = "NewProject";
        public const string NewSectionPage = "NewSection";
        public const string NewThresholdPage = "NewThreshold";
        public const string NewSensorPage = "NewSensor";
        public const string NewSensorScenePage = "NewSensorScene";
        public const string WalkthroughSwipeView = "WalkthroughSwipeView";
        public const string ImagePage = "Image";
        public const string TutorialsListViewPage = "TutorialsListView";
        public const string QRCodeScanPage = "QRCodeScanPage";
        public const string MyProfilePage = "MyProfilePage";
        public const string SR3Tutorials = "SR3TutorialsPage";
        public const string SR3SwipeViewTutorials = "SR3SwipeViewTutorials";
        public const string SelectSensorTypePage = "SelectSensorTypePage";

        //Company Handling
        public const string CompanySelectionPage = "CompanySelectionPage";

        //Buy Sensor
        public const string BuySensorPage = "BuySensorPage";

        //Manage users
        public const string ManageUsersPage = "ManageUsersPage";

        //New Gradient
        public const string NewGradientPage = "NewGradientPage";

        //Edit Gradient
        public const string EditGradientPage = "EditGradientPage";

        public const string CompanyUsersList = "CompanyUsersList";
        public const string ProjectUsersList = "ProjectUsersList";

        public const string DBUsagePage = "DBUsagePage";

        public const string SmartHub = "SmartHub";

        //Quick access web links
        public const string TermAndConditionWebLink = "https://www.vendor.example/terms-and-conditions/";
        public const string MarketingWebLink = "https://www.vendor.example/request-quote/";
        public const string BuySensorWebLink = "https://www.vendor.example/buy/";
        public const string BuySensorWebSuccessLink = "https://www.vendor.example/buy/success/";
        public const string PrivacyPolicyWebLink = "https://www.vendor.example/legal-privacy/privacy-policy/";

        //Folder Paths
        public static string FloorPlan = "FloorPlan";

        #endregion Custom data structures

        #region With Change Log

        // this key is for badge in dashboard
        public const string KeyBadgeCount = "KeyBadgeCount";

        /// <summary>
        /// The unit is in each name, seconds or minutes; mixing them is off by a factor of 60, e.g.
        /// SensorDownloadMinutes of 2 is 120 seconds.
        /// </summary>
        public const int PeriodicSyncSeconds = 60;
        public const int UserTriggeredTaskTimeoutSeconds = 15;
        public const int BackgroundSyncTaskTimeoutSeconds = 30;
        public const int NextBackgroundSyncWaitTimeSeconds = 5;
        public const int SensorDownloadMinutes = 2;
        public const int HubScanAndDownloadingAlarmMinutes = 15;
        /// <summary>
        /// These lists are static readonly, which fixes only the reference: any code can still add
        /// or remove entries, and the change is seen app-wide. All entries are lower case. If names
        /// are matched by prefix or substring, "sr3" would also match "sr3p" and "sr3pl" from the
        /// SmartConcrete list, so the order in which the lists are tried would decide the device
        /// kind.
        /// </summary>
        public static readonly List<string> SmartRockFilters = new List<string>()
        {
            "smartrock2",
            "sr3",
            "sr3l",
            "sr3s",
            "sr3sl",
            "sr3xl",
            "sr3lr"
        };

        public static readonly List<string> BoosterDeviceFilters = new List<string>()
        {
            "smartbooster",
            "giatecrepeater"
        };
        public static readonly List<string> SmartConcreteFilters = new List<string>()
        {
            "smart concrete",
            "sr3p",
            "sr3pl"
        };

        public static readonly List<string> EvraVelFilters = new List<string>()
        {
            "evravel"
        };

        //Filter list based on just available tablets (SM-T227U and SM-t377W) which support hub connectivity.
        public static readonly List<string> HubSupportedModel = new List<string>()
        {
             "SM-T227U",
             "SM-T377W",
             "SM-T387W",
             "SM-T307U"
        };

        /// <summary>
        /// IgnoreProperties, like FloorPlan above, is a plain static field, so any code can replace
        /// it or change its contents at runtime.
        /// </summary>
        public static List<Type> IgnoreProperties = new List<Type>();

        //Check Scan at least 15 minutes when ble disabled and location is EvraVel.Orchestrator.Shared.OFF
        public const int HubScanAndDownloadingTimeoutMinutes = 14;
        public const int HubScanSeconds = 15;
        public const int EnhanceBoosterSensorSignal = 5;
        public const int BLEConnectionRetryAmout = 5;

        public const int BLETaggingConnectionRetryCount = 2;

        //Sync Alarm Manager for Syncing userTriggered Task
        public const int MaxTagSensorUserRetryCount = 2;

        public const int HoursAIValidDifference = 3;
        public const int HoursAIValidDuration = 12;

        /// <summary>
        /// Unlike the other HoursAI values, this one is the string "10000", not a number.
        /// </summary>
        public const string HoursAIInvalidValue = "10000";

        //Syncfusion licence key
        public const string SyncfusionLicenseKey = "<SYNCFUSION_LICENSE_KEY>";

        public const int TotalDaysOfMemoryAvailable = 60;
        /// <summary>
        /// Each of these key strings is identical to its constant name.
        /// </summary>
        public const string ModelNumber = "ModelNumber";
        public const string HardwareVersion = "HardwareVersion";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string LogInterval = "LogInterval";

        /// <summary>
        /// Upper-case two-letter ISO 3166-1 country codes. This is a mutable static list shared
        /// across the app.
        /// </summary>
        public static List<string> countriesWithRegions = new List<string>
        {
            "CA", "US", "AU"
        };

        #endregion With Change Log

        #region Sync Adapter Strings

        /// <summary>
        /// Google Maps Platform Places and Geocoding endpoints; the /json path selects JSON
        /// responses.
        /// </summary>
        public const string GoogleMapsURL = "https://maps.googleapis.com/maps/api/place/details/json";
        public const string GoogleAutocompleteURL = "https://maps.googleapis.com/maps/api/place/autocomplete/json";
        public const string GoogleGeocodeURL = "https://maps.googleapis.com/maps/api/geocode/json";
        public const string GoogleMapsKey = "<GOOGLE_MAPS_API_KEY>";
        public const string RequestAnonymousAccessSuccessString = "Access requested";

        #endregion Sync Adapter Strings
    }
}
