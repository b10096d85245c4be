using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Core.Utility;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The user the app runs as. Current is anonymous until a password login fills it, and it is
    /// kept in LocalStorage so that it survives a restart. The same instance stays Current for the
    /// life of the process (view models keep it and listen to PropertyChanged), so login and logout
    /// change it in place. The company values (name, role, grants, permissions) are read from the
    /// PlatformUsers entry of the selected CompanyUUID and the running app.
    /// The same class is the JSON body of the profile updates; Password and the read-only values
    /// are never serialised.
    /// </summary>
    public class Account : INotifyPropertyChanged
    {
        #region Keys
        private const string KeyCurrent = "Core.Authentication.Model.Account.KeyCurrent";
        #endregion

        #region Singleton
        private static volatile Account _current;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Loaded from storage on first use; an anonymous account when nothing is stored.
        /// </summary>
        public static Account Current
        {
            get
            {
                if (_current == null)
                {
                    lock (_lockObj)
                    {
                        if (_current == null)
                        {
                            _current = Load() ?? new Account(AccountType.Anonymous);
                        }
                    }
                }

                return _current;
            }
        }

        /// <summary>
        /// Role names cached for the role pickers. Cleared at logout.
        /// </summary>
        public static List<string> RoleList { get; set; }
        #endregion

        #region Constructors
        public Account() : this(AccountType.Anonymous)
        {
        }

        public Account(AccountType accountType)
        {
            _accountType = accountType;
            _isAnonymous = accountType == AccountType.Anonymous;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Stored values
        private string _uuid;
        public string UUID
        {
            get { return _uuid; }
            set { SetProperty(ref _uuid, value); }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        /// <summary>
        /// Only the login form sets it; it is sent in the token request and nowhere else.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }

        private AccountType _accountType;
        public AccountType AccountType
        {
            get { return _accountType; }
            set { SetProperty(ref _accountType, value); }
        }

        private bool _isAnonymous;
        public bool IsAnonymous
        {
            get { return _isAnonymous; }
            set { SetProperty(ref _isAnonymous, value); }
        }

        private bool _isStaff;
        public bool IsStaff
        {
            get { return _isStaff; }
            set { SetProperty(ref _isStaff, value); }
        }

        private bool _smartRockLoggedIn;
        public bool SmartRockLoggedIn
        {
            get { return _smartRockLoggedIn; }
            set { SetProperty(ref _smartRockLoggedIn, value); }
        }

        private bool _smartConcreteLoggedIn;
        public bool SmartConcreteLoggedIn
        {
            get { return _smartConcreteLoggedIn; }
            set { SetProperty(ref _smartConcreteLoggedIn, value); }
        }

        private bool _evraVelLoggedIn;
        public bool EvraVelLoggedIn
        {
            get { return _evraVelLoggedIn; }
            set { SetProperty(ref _evraVelLoggedIn, value); }
        }

        /// <summary>
        /// The selected company. The HTTP handler sends it as the company-uuid header.
        /// </summary>
        private string _companyUUID;
        public string CompanyUUID
        {
            get { return _companyUUID; }
            set { SetProperty(ref _companyUUID, value); }
        }

        /// <summary>
        /// One entry per company the user belongs to, as the server last listed them.
        /// </summary>
        private List<PlatformUsers> _platformUsers;
        public List<PlatformUsers> PlatformUsers
        {
            get { return _platformUsers; }
            set { SetProperty(ref _platformUsers, value); }
        }
        #endregion

        #region Values read from the selected company
        /// <summary>
        /// The kind to authenticate as: anonymous while nobody is signed in.
        /// </summary>
        [JsonIgnore]
        public AccountType CurrentAccountType => IsAnonymous ? AccountType.Anonymous : AccountType;

        /// <summary>
        /// The PlatformUsers entry of the selected company, or null.
        /// </summary>
        private PlatformUsers CompanyUser => PlatformUsers?.FirstOrDefault(p => p.PlatformUsers_Company != null && p.PlatformUsers_Company.UUID == CompanyUUID);

        [JsonIgnore]
        public string CompanyName => CompanyUser?.PlatformUsers_Company?.Name;

        [JsonIgnore]
        public PlatformCompanyType Type => CompanyUser?.PlatformUsers_Company?.Type ?? PlatformCompanyType.Producer;

        /// <summary>
        /// Whether the user's membership of the selected company is active.
        /// </summary>
        [JsonIgnore]
        public bool IsActive => CompanyUser?.IsActive ?? false;

        /// <summary>
        /// The role name ("owner", "admin"...) for the running app in the selected company.
        /// </summary>
        [JsonIgnore]
        public string Role => AppRole(CompanyUser)?.RoleString;

        [JsonIgnore]
        public List<PermissionType> Permissions => AppRole(CompanyUser)?.Permissions?.ToList() ?? new List<PermissionType>();

        [JsonIgnore]
        public bool CompanySmartRockGranted => CompanyGrants(AppType.SmartRock);

        [JsonIgnore]
        public bool CompanySmartConcreteGranted => CompanyGrants(AppType.SmartConcrete);

        [JsonIgnore]
        public bool IsHubGranted => CompanyGrants(AppType.SmartHub);

        /// <summary>
        /// The user has a SmartRock role in the selected company.
        /// </summary>
        [JsonIgnore]
        public bool UserSmartRockGranted => CompanyUser?.Roles?.SmartRockRole != null;

        /// <summary>
        /// The user has a SmartConcrete role in the selected company.
        /// </summary>
        [JsonIgnore]
        public bool UserSmartConcreteGranted => CompanyUser?.Roles?.SmartConcreteRole != null;

        /// <summary>
        /// True when the user is owner or admin, for the running app, in every company listed.
        /// </summary>
        [JsonIgnore]
        public bool AreCompaniesAdminOwner
        {
            get
            {
                var roles = PlatformUsers?.Select(p => AppRole(p)?.RoleString).Where(r => r != null).ToList();
                return roles != null && roles.Count > 0 && roles.All(r => r == "owner" || r == "admin");
            }
        }

        // An anonymous user works on the device only and may do everything there except transfer.
        [JsonIgnore]
        public bool EditGranted => IsAnonymous || Permissions.Contains(PermissionType.AppEdit);

        [JsonIgnore]
        public bool HasEditPermission => EditGranted;

        [JsonIgnore]
        public bool AppConnectGranted => IsAnonymous || Permissions.Contains(PermissionType.AppConnect);

        [JsonIgnore]
        public bool ShareGranted => IsAnonymous || Permissions.Contains(PermissionType.Share);

        [JsonIgnore]
        public bool MixGranted => IsAnonymous || Permissions.Contains(PermissionType.AppMix);

        [JsonIgnore]
        public bool ArchiveProjectGranted => IsAnonymous || Permissions.Contains(PermissionType.ArchiveProject);

        [JsonIgnore]
        public bool TransferGranted => !IsAnonymous && Permissions.Contains(PermissionType.AppTransfer);
        #endregion

        #region Public methods
        /// <summary>
        /// The picture shown beside the user's name.
        /// </summary>
        public ImageSource GetAvatarImageSource()
        {
            return ImageSource.FromFile("profileicon.png");
        }

        /// <summary>
        /// Stores this account as the app's account. When this is not the Current instance,
        /// Current takes its values.
        /// </summary>
        public void Save()
        {
            LocalStorage.Save(KeyCurrent, JsonConvert.SerializeObject(this));
            LocalStorage.Commit();

            if (!ReferenceEquals(this, _current) && _current != null)
            {
                _current.CopyFrom(this);
            }
        }

        /// <summary>
        /// Reloads the stored values into this instance. Nothing changes when nothing is stored.
        /// </summary>
        public void Update()
        {
            var stored = Load();
            if (stored != null)
            {
                CopyFrom(stored);
            }
        }

        /// <summary>
        /// Takes every stored value of the other account; PropertyChanged is raised for each one
        /// that changes.
        /// </summary>
        public void CopyFrom(Account other)
        {
            UUID = other.UUID;
            UserName = other.UserName;
            FirstName = other.FirstName;
            LastName = other.LastName;
            AccountType = other.AccountType;
            IsAnonymous = other.IsAnonymous;
            IsStaff = other.IsStaff;
            CompanyUUID = other.CompanyUUID;
            PlatformUsers = other.PlatformUsers;
            SmartRockLoggedIn = other.SmartRockLoggedIn;
            SmartConcreteLoggedIn = other.SmartConcreteLoggedIn;
            EvraVelLoggedIn = other.EvraVelLoggedIn;
        }
        #endregion

        #region Private methods
        private static Account Load()
        {
            var json = LocalStorage.GetString(KeyCurrent);
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Account>(json);
        }

        /// <summary>
        /// The SmartConcrete apps read the SmartConcrete role; every other app the SmartRock role.
        /// </summary>
        private static PlatformUsersRole AppRole(PlatformUsers user)
        {
            if (GlobalValues.App == AppType.SmartConcrete || GlobalValues.App == AppType.SmartConcreteQA)
            {
                return user?.Roles?.SmartConcreteRole;
            }

            return user?.Roles?.SmartRockRole;
        }

        /// <summary>
        /// A company grants an app when its AccessApps lists the app's name (any case).
        /// </summary>
        private bool CompanyGrants(AppType app)
        {
            var apps = CompanyUser?.PlatformUsers_Company?.AccessApps;
            return apps != null && apps.Any(a => string.Equals(a, app.ToString(), System.StringComparison.OrdinalIgnoreCase));
        }

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
