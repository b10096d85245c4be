/*
 * Project is a project record that is stored in a Realm database and also read from and written to
 * JSON. Every stored property follows one pattern: once the object is managed, it reads and writes
 * the Realm column named in MapTo; before that, it uses its private backing field and raises
 * PropertyChanged. The nested RealmHelper creates instances and, in CopyToRealm, moves the
 * backing-field values into the Realm columns through those same properties. PlatformUserUUIDs, a
 * single stored string, is mirrored by the PlatformUserData list, and OnPropertyChanged keeps the
 * two in step. Several ignored properties give derived values for display: the latest sensor
 * update, DateTime conversions and localized "last updated" text.
 */
using System.ComponentModel;
using System.Linq;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Services;
using Newtonsoft.Json;
using Realms;
using Realms.Weaving;

namespace Core.DAL.DBModel
{
    /// <summary>
    /// Woven points Realm at the nested RealmHelper, which Realm uses to create Project instances
    /// and copy their values in.
    /// </summary>
    [Preserve(AllMembers = true)]
    [Woven(typeof(RealmHelper))]
    public class Project : RealmObject, IEntity, INotifyPropertyChanged, IEntityWithFlag, IEntityWithImage
    {
        /// <summary>
        /// Every new unmanaged Project starts with its own GUID string as its primary key, unless a
        /// caller or JSON assigns UUID before the object is added.
        /// </summary>
        private string _uuid = System.Guid.NewGuid().ToString();
        private string _name;
        private float _positionLat;
        private float _positionLong;
        private string _locationAddress;
        private bool _isDeleted;
        private bool _isArchived;
        private bool _isDemo;
        private bool _isDraft;
        private long _editedAt;
        private long _createdAt;
        private long _archivedAt;
        private long _deletedAt;
        private long _dataUpdatedAt;
        /// <summary>
        /// Cache for Sections: it stays null until the first read. For a managed object it then
        /// holds the live Realm list, and otherwise a plain List. CopyToRealm clears it so that the
        /// next read fetches the Realm list.
        /// </summary>
        private System.Collections.Generic.IList<Section> _sections;
        /// <summary>
        /// Starts as an empty string rather than null, so the null test in CopyToRealm passes and
        /// the value is copied even when skipDefaults is set.
        /// </summary>
        private string _companyUUID = string.Empty;
        private bool _isReadOnly;
        private string _platformUserUUIDs;
        /// <summary>
        /// Starts true, so a new unmanaged project counts as read until this is cleared.
        /// </summary>
        private bool _isRead = true;
        /// <summary>
        /// Parsed list form of _platformUserUUIDs, filled on demand by PlatformUserData and
        /// refreshed in OnPropertyChanged.
        /// </summary>
        private System.Collections.Generic.List<string> _platformUserUUIDData;
        private string _placesID;

        [Preserve]
        public Project()
        {
        }

        [MapTo("uuid")]
        [PrimaryKey]
		[JsonProperty("uuid")]
        [Preserve]
        [WovenProperty]
        public string UUID
        {
            // The managed branch reads column "uuid" from the Realm; an unmanaged object returns
            // the backing field. Every stored property below uses this same split.
            get { return IsManaged ? GetStringValue("uuid") : _uuid; }
            set
            {
                // An unmanaged write only updates the field and raises PropertyChanged. A managed
                // write goes straight to the Realm column, so under Realm's rules it must run
                // inside a write transaction.
                if (!IsManaged)
                {
                    _uuid = value;
                    RaisePropertyChanged();
                    return;
                }

                // The primary-key column is written through the unique-value setter rather than
                // the plain SetStringValue used by the other string properties.
                SetStringValueUnique("uuid", value);
            }
        }

        [MapTo("name")]
        [JsonProperty("name")]
        [Preserve]
        [WovenProperty]
        public string Name
        {
            get { return IsManaged ? GetStringValue("name") : _name; }
            set
            {
                if (!IsManaged)
                {
                    _name = value;
                    RaisePropertyChanged();
                    return;
                }

                SetStringValue("name", value);
            }
        }

        [MapTo("positionLat")]
        [JsonProperty("position_latitude")]
        [Preserve]
        [WovenProperty]
        public float PositionLat
        {
            // Coordinates are stored as single-precision columns, while the JSON keys are
            // position_latitude and position_longitude.
            get { return IsManaged ? GetSingleValue("positionLat") : _positionLat; }
            set
            {
                if (!IsManaged)
                {
                    _positionLat = value;
                    RaisePropertyChanged();
                    return;
                }

                SetSingleValue("positionLat", value);
            }
        }
        
        [MapTo("positionLong")]
        [JsonProperty("position_longitude")]
        [Preserve]
        [WovenProperty]
        public float PositionLong
        {
            get { return IsManaged ? GetSingleValue("positionLong") : _positionLong; }
            set
            {
                if (!IsManaged)
                {
                    _positionLong = value;
                    RaisePropertyChanged();
                    return;
                }

                SetSingleValue("positionLong", value);
            }
        }

        [MapTo("locationAddress")]
        [JsonProperty("location_address")]
        [Preserve]
        [WovenProperty]
        public string LocationAddress
        {
            get { return IsManaged ? GetStringValue("locationAddress") : _locationAddress; }
            set
            {
                if (!IsManaged)
                {
                    _locationAddress = value;
                    RaisePropertyChanged();
                    return;
                }

                SetStringValue("locationAddress", value);
            }
        }

        [MapTo("isDeleted")]
        [JsonProperty("is_deleted")]
        [Preserve]
        [WovenProperty]
        public bool IsDeleted
        {
            get { return IsManaged ? GetBooleanValue("isDeleted") : _isDeleted; }
            set
            {
                if (!IsManaged)
                {
                    _isDeleted = value;
                    RaisePropertyChanged();
                    return;
                }

                SetBooleanValue("isDeleted", value);
            }
        }

        [MapTo("isArchived")]
        [JsonProperty("is_archived")]
        [Preserve]
        [WovenProperty]
        public bool IsArchived
        {
            get { return IsManaged ? GetBooleanValue("isArchived") : _isArchived; }
            set
            {
                if (!IsManaged)
                {
                    _isArchived = value;
                    RaisePropertyChanged();
                    return;
                }

                SetBooleanValue("isArchived", value);
            }
        }

        [MapTo("isDemo")]
        [JsonProperty("is_demo")]
        [Preserve]
        [WovenProperty]
        public bool IsDemo
        {
            get { return IsManaged ? GetBooleanValue("isDemo") : _isDemo; }
            set
            {
                if (!IsManaged)
                {
                    _isDemo = value;
                    RaisePropertyChanged();
                    return;
                }

                SetBooleanValue("isDemo", value);
            }
        }

        /// <summary>
        /// This property has no JsonProperty attribute, so Json.NET uses the C# name "IsDraft" as
        /// its JSON key.
        /// </summary>
        [MapTo("isDraft")]
        [Preserve]
        [WovenProperty]
        public bool IsDraft
        {
            get { return IsManaged ? GetBooleanValue("isDraft") : _isDraft; }
            set
            {
                if (!IsManaged)
                {
                    _isDraft = value;
                    RaisePropertyChanged();
                    return;
                }

                SetBooleanValue("isDraft", value);
            }
        }

        [MapTo("editedAt")]
        [JsonProperty("edited_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long EditedAt
        {
            // The Realm integer is read as RealmInteger<long> and cast back to long. The DateTime
            // properties further down pass these timestamps to RevertDateTimeFromSecond.
            get { return IsManaged ? (long)GetRealmIntegerValue<long>("editedAt") : _editedAt; }
            set
            {
                if (!IsManaged)
                {
                    _editedAt = value;
                    RaisePropertyChanged();
                    return;
                }

                SetRealmIntegerValue<long>("editedAt", value);
            }
        }

        [MapTo("createdAt")]
		[JsonProperty("created_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long CreatedAt
        {
            get { return IsManaged ? (long)GetRealmIntegerValue<long>("createdAt") : _createdAt; }
            set
            {
                if (!IsManaged)
                {
                    _createdAt = value;
                    RaisePropertyChanged();
                    return;
                }

                SetRealmIntegerValue<long>("createdAt", value);
            }
        }

        /// <summary>
        /// The JSON key is "archive_at_timestamp", not "archived_...", so the attribute must stay
        /// exactly as written to match the payload.
        /// </summary>
        [MapTo("archivedAt")]
		[JsonProperty("archive_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long ArchivedAt
        {
            get { return IsManaged ? (long)GetRealmIntegerValue<long>("archivedAt") : _archivedAt; }
            set
            {
                if (!IsManaged)
                {
                    _archivedAt = value;
                    RaisePropertyChanged();
                    return;
                }

                SetRealmIntegerValue<long>("archivedAt", value);
            }
        }

        [MapTo("deletedAt")]
		[JsonProperty("deleted_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long DeletedAt
        {
            get { return IsManaged ? (long)GetRealmIntegerValue<long>("deletedAt") : _deletedAt; }
            set
            {
                if (!IsManaged)
                {
                    _deletedAt = value;
                    RaisePropertyChanged();
                    return;
                }

                SetRealmIntegerValue<long>("deletedAt", value);
            }
        }

        [MapTo("dataUpdatedAt")]
		[JsonProperty("data_updated_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long DataUpdatedAt
        {
            get { return IsManaged ? (long)GetRealmIntegerValue<long>("dataUpdatedAt") : _dataUpdatedAt; }
            set
            {
                if (!IsManaged)
                {
                    _dataUpdatedAt = value;
                    RaisePropertyChanged();
                    return;
                }

                SetRealmIntegerValue<long>("dataUpdatedAt", value);
            }
        }

        [MapTo("sections")]
        [JsonProperty("sections")]
        [Preserve]
        [WovenProperty]
        public System.Collections.Generic.IList<Section> Sections
        {
            // There is no setter, so callers and Json.NET fill the list that this getter returns
            // instead of replacing it. The first call picks the list kind and caches it.
            get
            {
                if (_sections == null)
                {
                    if (IsManaged)
                    {
                        // On a managed object this is the live Realm list, so adding to it inside
                        // a write transaction changes the database.
                        this._sections = GetListValue<Section>("sections");
                    }
                    else
                    {
                        // On an unmanaged object this is an ordinary List; CopyToRealm later adds
                        // each of its items to the Realm.
                        this._sections = new System.Collections.Generic.List<Section>();
                    }
                }
                return _sections;
            }
        }

        [MapTo("companyUUID")]
        [JsonProperty("company_uuid")]
        [Preserve]
        [WovenProperty]
        public string CompanyUUID
        {
            get { return IsManaged ? GetStringValue("companyUUID") : _companyUUID; }
            set
            {
                if (!IsManaged)
                {
                    _companyUUID = value;
                    RaisePropertyChanged();
                    return;
                }

                SetStringValue("companyUUID", value);
            }
        }

        [MapTo("isReadOnly")]
        [JsonProperty("is_readonly")]
        [Preserve]
        [WovenProperty]
        public bool IsReadOnly
        {
            get { return IsManaged ? GetBooleanValue("isReadOnly") : _isReadOnly; }
            set
            {
                if (!IsManaged)
                {
                    _isReadOnly = value;
                    RaisePropertyChanged();
                    return;
                }

                SetBooleanValue("isReadOnly", value);
            }
        }
        
        /// <summary>
        /// Stored in the Realm as one joined string and left out of JSON; the JSON form is the
        /// PlatformUserData list under "platform_users".
        /// </summary>
        [MapTo("platformUsers")]
        [JsonIgnore]
        [Preserve]
        [WovenProperty]
        public string PlatformUserUUIDs
        {
            get { return IsManaged ? GetStringValue("platformUsers") : _platformUserUUIDs; }
            set
            {
                if (!IsManaged)
                {
                    _platformUserUUIDs = value;
                    RaisePropertyChanged();
                    return;
                }

                SetStringValue("platformUsers", value);
            }
        }

		/// <summary>
		/// A flag kept only in the Realm and left out of JSON.
		/// </summary>
		[MapTo("isRead")]
        [JsonIgnore]
        [Preserve]
        [WovenProperty]
        public bool IsRead
        {
            get { return IsManaged ? GetBooleanValue("isRead") : _isRead; }
            set
            {
                if (!IsManaged)
                {
                    _isRead = value;
                    RaisePropertyChanged();
                    return;
                }

                SetBooleanValue("isRead", value);
            }
        }

        [JsonProperty("platform_users")]
        [Ignored]
        public System.Collections.Generic.List<string> PlatformUserData
        {
            get
            {
                // Parses the stored string with ToStringList the first time and caches the result.
                // This yields null when the string is null, and in that case it is parsed again on
                // the next read.
                return _platformUserUUIDData ?? (_platformUserUUIDData = PlatformUserUUIDs?.ToStringList());
            }
            set
            {
                // Stores the list and writes its joined form back to PlatformUserUUIDs, so the
                // Realm column follows the list. A null list clears the string.
                _platformUserUUIDData = value;
                PlatformUserUUIDs = value?.Join();
            }
        }

        /// <summary>
        /// Keeps the cached list in step with the string whenever a change is reported for
        /// PlatformUserUUIDs, for example after the string setter runs on an unmanaged object.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

			// The property name is compared as a literal string, so renaming PlatformUserUUIDs
			// also requires changing this text.
			if ("PlatformUserUUIDs" == propertyName)
            {
                _platformUserUUIDData = PlatformUserUUIDs?.ToStringList();
            }
        }

        /// <summary>
        /// Ignored by Realm, so the value lives only in memory and in JSON under "sync_status"; a
        /// Project loaded from the Realm starts with the enum's default value.
        /// </summary>
        [Ignored]
        [JsonProperty("sync_status")]
        public SyncStatusType SyncStatus { get; set; }

        [Ignored]
        [JsonIgnore]
        public long LastUpdatedSensor
        {
            // Gathers the sensors of every section, drops deleted ones and returns the highest
            // DataUpdatedAt. It returns 0 when there are no sections, no sensors or only deleted
            // sensors. Example: sensors at 100 (deleted), 80 and 90 give 90.
            get
            {
                if (Sections == null) return 0;
                if (Sections.Count == 0) return 0;
                var sensors = new System.Collections.Generic.List<Sensor>();
                foreach(var section in Sections)
                {
                    sensors.AddRange(section.Sensors);
                }

                if (sensors == null) return 0;
                if (sensors.Count == 0) return 0;

                // Ordering by DataUpdatedAt descending and taking the first item picks the most
                // recent sensor that is not deleted.
                var sensor = sensors?.Where((item) => !item.IsDeleted)
                                     .OrderByDescending((item) => item.DataUpdatedAt)
                                     .FirstOrDefault();
                return sensor == null ? 0  : sensor.DataUpdatedAt;
            }
        }

        [Ignored]
        [JsonIgnore]
        public System.DateTime ArchivedDateTime
        {
            get
            {
                return DateTimeTool.RevertDateTimeFromSecond(ArchivedAt);
            }
        }

        [Ignored]
        [JsonIgnore]
        public System.DateTime DataUpdatedDateTime
        {
            get
            {
                return DateTimeTool.RevertDateTimeFromSecond(DataUpdatedAt);
            }
        }

        [Ignored]
        [JsonIgnore]
        public System.DateTime EditedDateTime
        {
            get
            {
                return DateTimeTool.RevertDateTimeFromSecond(EditedAt);
            }
        }

        /// <summary>
        /// Two Project objects are equal when they are the same reference, or when they have
        /// exactly the same runtime type and VersusTool reports their Name and LocationAddress as
        /// equal. UUID and every other field are not compared, so two distinct projects with the
        /// same name and address count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
			if ((object)this == obj)
			{
				return true;
			}

			if (obj == null)
			{
				return false;
			}

			// An exact type match is required, so an instance of a derived type is never equal to
			// a plain Project.
			if (GetType() != obj.GetType())
			{
				return false;
			}

			var project = (Project)obj;
			return VersusTool<string, string>.Equals(Name, project.Name) &&
				   VersusTool<string, string>.Equals(LocationAddress, project.LocationAddress);
        }

        /// <summary>
        /// Returns a new, unmanaged Project. Which fields it carries over is decided by
        /// VersusTool.CopyPrimitiveFields.
        /// </summary>
        public Project Copy()
        {
            var project = new Project();
            VersusTool<Project, Project>.CopyPrimitiveFields(this, project);
            return project;
        }

        [Ignored]
        [JsonIgnore]
        public string LastUpdateString
        {
            get
            {
                // The localized label and the time-difference text are joined with no separator,
                // so any spacing has to come from the localized string.
                return $"{StringService.GetLocalizedString("all_lastupdated")}{DateTimeTool.GetTimeDifferenceString(DataUpdatedAt)}";
            }
        }

        [Ignored]
        [JsonIgnore]
        public string LastArchiveString
        {
            get
            {
                return $"{StringService.GetLocalizedString("archived_projects_archivedat")}{DateTimeTool.GetTimeDifferenceString(ArchivedAt)}";
            }
        }

		/// <summary>
		/// ImageLink and Image live only in memory: Realm ignores them and JSON skips them.
		/// </summary>
		[Ignored]
        [JsonIgnore]
        public string ImageLink { get; set; }

		[Ignored]
        [JsonIgnore]
        public LocalImage Image { get; set; }

        /// <summary>
        /// The column name "PlacesID" is capitalised, unlike the other columns, and it must keep
        /// matching the existing Realm schema.
        /// </summary>
        [MapTo("PlacesID")]
        [JsonProperty("places_id")]
        [Preserve]
        [WovenProperty]
        public string PlacesID
        {
            get { return IsManaged ? GetStringValue("PlacesID") : _placesID; }
            set
            {
                if (!IsManaged)
                {
                    _placesID = value;
                    RaisePropertyChanged();
                    return;
                }

                SetStringValue("PlacesID", value);
            }
        }

        /// <summary>
        /// The object Realm reaches through the Woven attribute, used to create Project instances,
        /// copy their fields in and read their primary key.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                // Each instance created this way starts unmanaged, with its own new GUID from the
                // field initialiser.
                return new Project();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // Each field is written when skipDefaults is false, or when the field differs from
                // its type default (null, 0, 0f or false). With skipDefaults set, _name "A" with
                // _positionLat 0 writes Name and leaves PositionLat as it is in the Realm. UUID is
                // not assigned here; its value comes from TryGetPrimaryKeyValue.
                var project = (Project)instance;

                if (!skipDefaults || project._name != null)
                {
                    project.Name = project._name;
                }

                if (!skipDefaults || project._positionLat != 0f)
                {
                    project.PositionLat = project._positionLat;
                }

                if (!skipDefaults || project._positionLong != 0f)
                {
                    project.PositionLong = project._positionLong;
                }

                if (!skipDefaults || project._locationAddress != null)
                {
                    project.LocationAddress = project._locationAddress;
                }

                if (!skipDefaults || project._isDeleted)
                {
                    project.IsDeleted = project._isDeleted;
                }

                if (!skipDefaults || project._isArchived)
                {
                    project.IsArchived = project._isArchived;
                }

                if (!skipDefaults || project._isDemo)
                {
                    project.IsDemo = project._isDemo;
                }

                if (!skipDefaults || project._isDraft)
                {
                    project.IsDraft = project._isDraft;
                }

                if (!skipDefaults || project._editedAt != 0L)
                {
                    project.EditedAt = project._editedAt;
                }

                if (!skipDefaults || project._createdAt != 0L)
                {
                    project.CreatedAt = project._createdAt;
                }

                if (!skipDefaults || project._archivedAt != 0L)
                {
                    project.ArchivedAt = project._archivedAt;
                }

                if (!skipDefaults || project._deletedAt != 0L)
                {
                    project.DeletedAt = project._deletedAt;
                }

                if (!skipDefaults || project._dataUpdatedAt != 0L)
                {
                    project.DataUpdatedAt = project._dataUpdatedAt;
                }

                if (!skipDefaults || project._sections != null)
                {
                    // The cache is taken aside and nulled, so that project.Sections now returns
                    // the managed Realm list. Without this step, Add would only reach the plain
                    // List.
                    var sections = project._sections;
                    project._sections = null;
                    if (!skipDefaults)
                    {
                        // A full copy clears the Realm list first, so the result matches the
                        // unmanaged list exactly. With skipDefaults set, the sections are added to
                        // whatever the list already holds.
                        project.Sections.Clear();
                    }

                    if (sections != null)
                    {
                        for (int i = 0; i < sections.Count; i++)
                        {
                            // Each section is added to the Realm first, with the update flag
                            // passed on, and only then linked into the project's list.
                            project.Realm.Add(sections[i], update);
                            project.Sections.Add(sections[i]);
                        }
                    }
                }

                if (!skipDefaults || project._companyUUID != null)
                {
                    project.CompanyUUID = project._companyUUID;
                }

                if (!skipDefaults || project._isReadOnly)
                {
                    project.IsReadOnly = project._isReadOnly;
                }

                if (!skipDefaults || project._platformUserUUIDs != null)
                {
                    project.PlatformUserUUIDs = project._platformUserUUIDs;
                }

                // Because _isRead defaults to true, with skipDefaults set only a true value is
                // written, and a false value is not.
                if (!skipDefaults || project._isRead)
                {
                    project.IsRead = project._isRead;
                }

                if (!skipDefaults || project._placesID != null)
                {
                    project.PlacesID = project._placesID;
                }
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var project = (Project)instance;
                // The project's UUID is always its primary key, so this method always reports
                // success.
                value = project.UUID;
                return true;
            }
        }
    }
}
