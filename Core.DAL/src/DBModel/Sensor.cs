/*
 * Sensor is one device record that Realm stores and Json.NET reads and writes, plus the concrete
 * maturity and strength figures worked out from its readings. Most persisted properties follow one
 * pattern: an unmanaged instance reads and writes a private backing field and raises a change
 * notification, and a managed instance goes straight to the Realm accessor for the mapped column.
 * When the object is added to a Realm, the nested RealmHelper.CopyToRealm moves those backing
 * fields into the database. ExecuteCalculation fills a set of cached minimum, maximum, maturity
 * and strength fields from TemperaturesData, HumiditiesData, LogInterval, the time stamps and the
 * linked Mix. The read-only result properties only report that cache, so they show the last run's
 * results (or null and "-" before any run) until ExecuteCalculation is called again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.IO;

using Realms;
using Realms.Weaving;

using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Extentions;
using Core.Utility.Properties;
using Core.Utility.Services;

namespace Core.DAL.DBModel
{
    /// <summary>
    /// Preserve with AllMembers keeps the linker from stripping members that Realm reaches by
    /// reflection, and Woven points Realm at the nested RealmHelper, which creates instances and
    /// copies field values into the database.
    /// </summary>
    [Realms.Preserve(AllMembers = true, Conditional = false)]
    [Woven(typeof(RealmHelper))]
    public class Sensor : RealmObject, IEntity, INotifyPropertyChanged, IEntityWithImage
    {
        #region Variables

        #region Survey Variables

        /// <summary>
        /// Backing field for Name while the object is unmanaged; CopyToRealm moves it into the
        /// "name" column, and skips it when skipDefaults is set and it is null.
        /// </summary>
        private String _name;
        /// <summary>
        /// UUID is the primary key and is also what TryGetPrimaryKeyValue reports. When managed,
        /// the setter goes through SetStringValueUnique rather than SetStringValue, the call Realm
        /// uses for primary-key columns.
        /// </summary>
        [MapTo("uuid")]
        [PrimaryKey]
        [JsonProperty("uuid")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String UUID 
        {
			get
			{
				// Shared read pattern: a managed object reads the live column named in MapTo; an
				// unmanaged one returns its private field.
				return IsManaged ? GetStringValue("uuid") : _uuid;
			}
			set
			{
				// Unmanaged writes stay in the field and raise PropertyChanged by hand. Managed
				// writes go to Realm and raise no event here.
				if (!IsManaged)
				{
                    _uuid = value;
                    RaisePropertyChanged("UUID");
					return;
				}
                SetStringValueUnique("uuid", value);
			}
        }
		/// <summary>
		/// The key is filled with a new GUID string when the object is constructed, so every
		/// unmanaged Sensor has a distinct key before it is ever stored.
		/// </summary>
		[System.NonSerialized]
        private String _uuid = Guid.NewGuid().ToString();

        [MapTo("name")]
        [JsonProperty("name")]
        [Realms.Preserve]
        [Realms.WovenProperty]public String Name
        {
			get
			{
				return IsManaged ? GetStringValue("name") : _name;
			}
			set
			{
				if (!IsManaged)
				{
                    _name = value;
                    RaisePropertyChanged("Name");
					return;
				}
                SetStringValue("name", value);
			}
        }

        /// <summary>
        /// Soft-delete flag. It is serialized as is_deleted and travels with DeletedAt.
        /// </summary>
        private bool _isDeleted;
        [MapTo("isDeleted")]
        [JsonProperty("is_deleted")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool IsDeleted
        {
			get
			{
				return IsManaged ? GetBooleanValue("isDeleted") : _isDeleted;
			}
			set
			{
				if (!IsManaged)
				{
                    _isDeleted = value;
                    RaisePropertyChanged("IsDeleted");
					return;
				}
                SetBooleanValue("isDeleted", value);
			}
        }

        private bool _isDraft;
		[MapTo("isDraft")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool IsDraft
        {
			get
			{
				return IsManaged ? GetBooleanValue("isDraft") : _isDraft;
			}
			set
			{
				if (!IsManaged)
				{
                    _isDraft = value;
                    RaisePropertyChanged("IsDraft");
					return;
				}
                SetBooleanValue("isDraft", value);
			}
        }

        /// <summary>
        /// The Int64 time stamps below are read through GetRealmIntegerValue and cast back to
        /// Int64. StartTimeAt and PouringTimeAt are UTC seconds, as the DateTimeTool conversions
        /// further down show.
        /// </summary>
        private Int64 _dataUpdatedAt;
        [MapTo("dataUpdatedAt")]
        [JsonProperty("data_updated_at_timestamp")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public Int64 DataUpdatedAt
        {
			get
			{
				return IsManaged ? (Int64)GetRealmIntegerValue<Int64>("dataUpdatedAt") : _dataUpdatedAt;
			}
			set
			{
				if (!IsManaged)
				{
                    _dataUpdatedAt = value;
                    RaisePropertyChanged("DataUpdatedAt");
					return;
				}
                SetRealmIntegerValue<Int64>("dataUpdatedAt", value);
			}
        }

        private Int64 _editedAt;
        [MapTo("editedAt")]
        [JsonProperty("edited_at_timestamp")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public Int64 EditedAt
        {
			get
			{
				return IsManaged ? (Int64)GetRealmIntegerValue<Int64>("editedAt") : _editedAt;
			}
			set
			{
				if (!IsManaged)
				{
                    _editedAt = value;
                    RaisePropertyChanged("EditedAt");
					return;
				}
                SetRealmIntegerValue<Int64>("editedAt", value);
			}
        }

        private Int64 _createdAt;
        [MapTo("createdAt")]
        [JsonProperty("created_at_timestamp")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public Int64 CreatedAt
        {
			get
			{
				return IsManaged ? (Int64)GetRealmIntegerValue<Int64>("createdAt") : _createdAt;
			}
			set
			{
				if (!IsManaged)
				{
                    _createdAt = value;
                    RaisePropertyChanged("CreatedAt");
					return;
				}
                SetRealmIntegerValue<Int64>("createdAt", value);
			}
        }

        private Int64 _deletedAt;
        [MapTo("deletedAt")]
        [JsonProperty("deleted_at_timestamp")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public Int64 DeletedAt
        {
			get
			{
				return IsManaged ? (Int64)GetRealmIntegerValue<Int64>("deletedAt") : _deletedAt;
			}
			set
			{
				if (!IsManaged)
				{
                    _deletedAt = value;
                    RaisePropertyChanged("DeletedAt");
					return;
				}
                SetRealmIntegerValue<Int64>("deletedAt", value);
			}
        }

        /// <summary>
        /// Start of recording in UTC seconds. ExecuteCalculation rounds it down to a whole minute
        /// before using it as the time of the first reading.
        /// </summary>
        private Int64 _startTimeAtValue;
        [MapTo("startTimeAt")]
        [JsonProperty("start_time_at_timestamp")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public Int64 StartTimeAt
        {
			get
			{
				return IsManaged ? (Int64)GetRealmIntegerValue<Int64>("startTimeAt") : _startTimeAtValue;
			}
			set
			{
				if (!IsManaged)
				{
                    _startTimeAtValue = value;
                    RaisePropertyChanged("StartTimeAt");
					return;
				}
                SetRealmIntegerValue<Int64>("startTimeAt", value);
			}
        }

        /// <summary>
        /// Pour time in UTC seconds. The value 0 means no pour time: the maturity and strength
        /// getters return null for it, and the LocalPouringTime setter writes it for a default
        /// DateTime.
        /// </summary>
        private Int64 _pouringTimeAtValue;
        [MapTo("pouringTimeAt")]
        [JsonProperty("pouring_time_at_timestamp")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public Int64 PouringTimeAt
        {
			get
			{
				return IsManaged ? (Int64)GetRealmIntegerValue<Int64>("pouringTimeAt") : _pouringTimeAtValue;
			}
			set
			{
				if (!IsManaged)
				{
                    _pouringTimeAtValue = value;
                    RaisePropertyChanged("PouringTimeAt");
					return;
				}
                SetRealmIntegerValue<Int64>("pouringTimeAt", value);
			}
        }

        private String _createdBy;
        [MapTo("createdBy")]
        [JsonProperty("created_by")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String CreatedBy
        {
			get
			{
				return IsManaged ? GetStringValue("createdBy") : _createdBy;
			}
			set
			{
				if (!IsManaged)
				{
                    _createdBy = value;
                    RaisePropertyChanged("CreatedBy");
					return;
				}
                SetStringValue("createdBy", value);
			}
        }

        private String _comment;
        [MapTo("comment")]
        [JsonProperty("comment")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String Comment
        {
			get
			{
				return IsManaged ? GetStringValue("comment") : _comment;
			}
			set
			{
				if (!IsManaged)
				{
                    _comment = value;
                    RaisePropertyChanged("Comment");
					return;
				}
                SetStringValue("comment", value);
			}
        }

        private String _password;
        [MapTo("password")]
        [JsonProperty("password")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String Password
        {
			get
			{
				return IsManaged ? GetStringValue("password") : _password;
			}
			set
			{
				if (!IsManaged)
				{
                    _password = value;
                    RaisePropertyChanged("Password");
					return;
				}
                SetStringValue("password", value);
			}
        }

        private String _imageLink;
        [MapTo("imageLink")]
        [JsonProperty("image_link")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String ImageLink
        {
			get
			{
				return IsManaged ? GetStringValue("imageLink") : _imageLink;
			}
			set
			{
				if (!IsManaged)
				{
                    _imageLink = value;
                    RaisePropertyChanged("ImageLink");
					return;
				}
                SetStringValue("imageLink", value);
			}
        }

        /// <summary>
        /// Custom label for the cable channel. CableLabel uses it only for SR3 model numbers.
        /// </summary>
        private String _cableName;
        [MapTo("cableName")]
        [JsonProperty("cable_name")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String CableName
        {
            get
            {
                return IsManaged ? GetStringValue("cableName") : _cableName;
            }
            set
            {
                if (!IsManaged)
                {
                    _cableName = value;
                    RaisePropertyChanged("CableName");
                    return;
                }
                SetStringValue("cableName", value);
            }
        }

        /// <summary>
        /// Custom label for the body channel. BodyLabel uses it only for SR3 model numbers.
        /// </summary>
        private String _bodyName;
        [MapTo("bodyName")]
        [JsonProperty("body_name")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String BodyName
        {
            get
            {
                return IsManaged ? GetStringValue("bodyName") : _bodyName;
            }
            set
            {
                if (!IsManaged)
                {
                    _bodyName = value;
                    RaisePropertyChanged("BodyName");
                    return;
                }
                SetStringValue("bodyName", value);
            }
        }

        private String _macAddress;
        [MapTo("macAddress")]
        [JsonProperty("mac_address")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String MacAddress
        {
			get
			{
				return IsManaged ? GetStringValue("macAddress") : _macAddress;
			}
			set
			{
				if (!IsManaged)
				{
                    _macAddress = value;
                    RaisePropertyChanged("MacAddress");
					return;
				}
                SetStringValue("macAddress", value);
			}
        }

        /// <summary>
        /// Sections that hold this sensor in their Sensors list, found through a Realm backlink
        /// rather than stored on the sensor. The query is cached in _owners. An unmanaged sensor
        /// gets an empty query, and CopyToRealm clears the cache so the live backlinks are fetched
        /// after the sensor is added.
        /// </summary>
        [MapTo("section")]
        [Backlink(nameof(Section.Sensors))]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]public IQueryable<Section> Owners
        {
			get
			{
                if (_owners == null)
                {
                    if (IsManaged)
                    {
                        _owners = GetBacklinks<Section>("section");
                    }
                    else
                    {
                        _owners = Enumerable.Empty<Section>().AsQueryable();
                    }
                }

                return _owners;
			}
        }
		private IQueryable<Section> _owners;

        /// <summary>
        /// Link to the threshold object. JSON does not fill this link; it fills the separate
        /// ThresholdUUID property instead. CopyToRealm adds the linked object to the Realm before
        /// setting this link.
        /// </summary>
        [MapTo("threshold")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public ParameterThreshold Threshold
        {
			get
			{
				return IsManaged ? GetObjectValue<ParameterThreshold>("threshold") : _threshold;
			}
			set
			{
				if (!IsManaged)
				{
                    _threshold = value;
                    RaisePropertyChanged("Threshold");
					return;
				}
                SetObjectValue("threshold", value);
			}
        }
		private ParameterThreshold _threshold;

        /// <summary>
        /// Link to the concrete mix that ExecuteCalculation needs for its calibration constants.
        /// The JSON reference arrives through MixUUID.
        /// </summary>
        [MapTo("mix")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public ConcreteMix Mix
        {
			get
			{
				return IsManaged ? GetObjectValue<ConcreteMix>("mix") : _mix;
			}
			set
			{
				if (!IsManaged)
				{
                    _mix = value;
                    RaisePropertyChanged("Mix");
					return;
				}
                SetObjectValue("mix", value);
			}
        }
		private ConcreteMix _mix;

        /// <summary>
        /// Interval between readings in minutes, since ExecuteCalculation multiplies it by 60 to
        /// step through second-based time stamps. A new unmanaged sensor starts at 30, and
        /// CopyToRealm writes that value even with skipDefaults because it is not zero.
        /// </summary>
        private int _logIntervalValue = 30;
        [MapTo("logInterval")]
        [JsonProperty("log_interval")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int LogInterval
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("logInterval") : _logIntervalValue;
			}
			set
			{
				if (!IsManaged)
				{
                    _logIntervalValue = value;
                    RaisePropertyChanged("LogInterval");
					return;
				}
                SetRealmIntegerValue<int>("logInterval", value);
			}
        }

        private String _temperatures;
        [MapTo("temperatures")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String Temperatures
        {
			get
			{
				return IsManaged ? GetStringValue("temperatures") : _temperatures;
			}
			set
			{
				if (!IsManaged)
				{
                    _temperatures = value;
                    RaisePropertyChanged("Temperatures");
					return;
				}
                SetStringValue("temperatures", value);
			}
        }

        private String _firmwareVersion;
        [MapTo("firmwareVersion")]
        [JsonProperty("firmware_version")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String FirmwareVersion
        {
			get
			{
				return IsManaged ? GetStringValue("firmwareVersion") : _firmwareVersion;
			}
			set
			{
				if (!IsManaged)
				{
                    _firmwareVersion = value;
                    RaisePropertyChanged("FirmwareVersion");
					return;
				}
                SetStringValue("firmwareVersion", value);
			}
        }

        private String _modelNumber;
		[MapTo("modelNumber")]
        [JsonProperty("model_number")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String ModelNumber
        {
			get
			{
				return IsManaged ? GetStringValue("modelNumber") : _modelNumber;
			}
			set
			{
				if (!IsManaged)
				{
                    _modelNumber = value;
                    RaisePropertyChanged("ModelNumber");
					return;
				}
                SetStringValue("modelNumber", value);
			}
        }

        private String _hardwareVersion;
        [MapTo("hardwareVersion")]
        [JsonProperty("hardware_version")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String HardwareVersion
        {
			get
			{
				return IsManaged ? GetStringValue("hardwareVersion") : _hardwareVersion;
			}
			set
			{
				if (!IsManaged)
				{
                    _hardwareVersion = value;
                    RaisePropertyChanged("HardwareVersion");
					return;
				}
                SetStringValue("hardwareVersion", value);
			}
        }

        /// <summary>
        /// This property and the two after it map to snake_case columns ("firmware_version",
        /// "model_number", "hardware_version"). Those are columns separate from the camelCase ones
        /// above, and only the camelCase properties are bound to JSON.
        /// </summary>
        private String _firmwareVersionAndroid;
        [MapTo("firmware_version")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String FirmwareVersionAndroid
        {
			get
			{
				return IsManaged ? GetStringValue("firmware_version") : _firmwareVersionAndroid;
			}
			set
			{
				if (!IsManaged)
				{
                    _firmwareVersionAndroid = value;
                    RaisePropertyChanged("FirmwareVersionAndroid");
					return;
				}
                SetStringValue("firmware_version", value);
			}
        }

        private String _modelNumberAndroid;
        [MapTo("model_number")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String ModelNumberAndroid
        {
			get
			{
				return IsManaged ? GetStringValue("model_number") : _modelNumberAndroid;
			}
			set
			{
				if (!IsManaged)
				{
                    _modelNumberAndroid = value;
                    RaisePropertyChanged("ModelNumberAndroid");
					return;
				}
                SetStringValue("model_number", value);
			}
        }

        private String _hardwareVersionAndroid;
        [MapTo("hardware_version")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String HardwareVersionAndroid
        {
			get
			{
				return IsManaged ? GetStringValue("hardware_version") : _hardwareVersionAndroid;
			}
			set
			{
				if (!IsManaged)
				{
                    _hardwareVersionAndroid = value;
                    RaisePropertyChanged("HardwareVersionAndroid");
					return;
				}
                SetStringValue("hardware_version", value);
			}
        }

        /// <summary>
        /// Stored in the column "device_type" and serialized under the JSON name "type".
        /// </summary>
        private int _deviceType;
        [MapTo("device_type")]
        [JsonProperty("type")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int DeviceType
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("device_type") : _deviceType;
			}
			set
			{
				if (!IsManaged)
				{
                    _deviceType = value;
                    RaisePropertyChanged("DeviceType");
					return;
				}
                SetRealmIntegerValue<int>("device_type", value);
			}
        }

        private String _humidities;
        [MapTo("humidities")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String Humidities
        {
			get
			{
				return IsManaged ? GetStringValue("humidities") : _humidities;
			}
			set
			{
				if (!IsManaged)
				{
                    _humidities = value;
                    RaisePropertyChanged("Humidities");
					return;
				}
                SetStringValue("humidities", value);
			}
        }

        /// <summary>
        /// The [Ignored] properties are never stored in Realm. ThresholdUUID and MixUUID only carry
        /// the JSON references to the linked objects.
        /// </summary>
        [Ignored]
		[JsonProperty("threshold_uuid")]
        public String ThresholdUUID { get; set; }

        [Ignored]
		[JsonProperty("mix_uuid")]
        public String MixUUID { get; set; }

        /// <summary>
        /// Neither stored nor serialized; it lives only on this in-memory instance.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public int TimerTick { get; set; }

        /// <summary>
        /// Humidity readings in time order, one per LogInterval, starting at StartTimeAt. The
        /// getter makes the list once: the live Realm list when managed, a plain List otherwise.
        /// There is no setter, so callers change it in place, usually through SetHumidities.
        /// </summary>
        [MapTo("humidityData")]
        [JsonProperty("data_humidity")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public IList<float> HumiditiesData
        {
			get
			{
                if (_humiditiesData == null)
                {
                    if (IsManaged)
                    {
                        _humiditiesData = GetListValue<float>("humidityData");
                    }
                    else
                    {
                        _humiditiesData = new List<float>();
                    }
                }

                return _humiditiesData;
			}
        }
		private IList<float> _humiditiesData;

        [MapTo("isRead")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]public bool IsRead
        {
			get
			{
				return IsManaged ? GetBooleanValue("isRead") : _isRead;
			}
			set
			{
				if (!IsManaged)
				{
                    _isRead = value;
                    RaisePropertyChanged("IsRead");
					return;
				}
                SetBooleanValue("isRead", value);
			}
        }
		/// <summary>
		/// Unmanaged sensors start as read. Because the default is true, CopyToRealm writes it even
		/// when skipDefaults is set.
		/// </summary>
		private bool _isRead = true;

        [MapTo("isAIIgnored")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]public bool IsAIIgnored
        {
			get
			{
				return IsManaged ? GetBooleanValue("isAIIgnored") : _isAIIgnored;
			}
			set
			{
				if (!IsManaged)
				{
                    _isAIIgnored = value;
                    RaisePropertyChanged("IsAIIgnored");
					return;
				}
                SetBooleanValue("isAIIgnored", value);
			}
        }
		private bool _isAIIgnored;

        private String _debugBuildDate;
        [MapTo("debug_build_date")]
        [JsonProperty("debug_build_date")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String DebugBuildDate
        {
			get
			{
				return IsManaged ? GetStringValue("debug_build_date") : _debugBuildDate;
			}
			set
			{
				if (!IsManaged)
				{
                    _debugBuildDate = value;
                    RaisePropertyChanged("DebugBuildDate");
					return;
				}
                SetStringValue("debug_build_date", value);
			}
        }

        /// <summary>
        /// The debug counters are nullable. CopyToRealm writes them on every add, even with
        /// skipDefaults, so a null here replaces any stored value.
        /// </summary>
        private int? _debugResetCount;
        [MapTo("debug_reset_count")]
        [JsonProperty("debug_reset_count")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? DebugResetCount
        {
			get
			{
				return IsManaged ? (int?)GetNullableRealmIntegerValue<int>("debug_reset_count") : _debugResetCount;
			}
			set
			{
				if (!IsManaged)
				{
                    _debugResetCount = value;
                    RaisePropertyChanged("DebugResetCount");
					return;
				}
                SetNullableRealmIntegerValue<int>("debug_reset_count", value);
			}
        }

		private int? _debugResetCause;
        [MapTo("debug_reset_cause")]
        [JsonProperty("debug_reset_cause")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? DebugResetCause
        {
			get
			{
				return IsManaged ? (int?)GetNullableRealmIntegerValue<int>("debug_reset_cause") : _debugResetCause;
			}
			set
			{
				if (!IsManaged)
				{
                    _debugResetCause = value;
                    RaisePropertyChanged("DebugResetCause");
					return;
				}
                SetNullableRealmIntegerValue<int>("debug_reset_cause", value);
			}
        }

        private float _batteryLevel;
        [MapTo("debug_batterylevel")]
        [JsonProperty("debug_batterylevel")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public float BatteryLevel
        {
			get
			{
				return IsManaged ? GetSingleValue("debug_batterylevel") : _batteryLevel;
			}
			set
			{
				if (!IsManaged)
				{
                    _batteryLevel = value;
                    RaisePropertyChanged("BatteryLevel");
					return;
				}
                SetSingleValue("debug_batterylevel", value);
			}
        }

        private int? _debugErrorCause;
        [MapTo("debug_error_cause")]
        [JsonProperty("debug_error_cause")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? DebugErrorCause
        {
			get
			{
				return IsManaged ? (int?)GetNullableRealmIntegerValue<int>("debug_error_cause") : _debugErrorCause;
			}
			set
			{
				if (!IsManaged)
				{
                    _debugErrorCause = value;
                    RaisePropertyChanged("DebugErrorCause");
					return;
				}
                SetNullableRealmIntegerValue<int>("debug_error_cause", value);
			}
        }

        /// <summary>
        /// Stored strength summaries, kept apart from the Strength values that ExecuteCalculation
        /// computes in memory. They are not serialized to JSON.
        /// </summary>
        private double? _latestStrength;
        [MapTo("latest_strength")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public double? LatestStrength
        {
			get
			{
				return IsManaged ? GetNullableDoubleValue("latest_strength") : _latestStrength;
			}
			set
			{
				if (!IsManaged)
				{
                    _latestStrength = value;
                    RaisePropertyChanged("LatestStrength");
					return;
				}
                SetNullableDoubleValue("latest_strength", value);
			}
        }

        private double? _latestBodyStrength;
        [MapTo("latest_body_strength")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public double? LatestBodyStrength
        {
			get
			{
				return IsManaged ? GetNullableDoubleValue("latest_body_strength") : _latestBodyStrength;
			}
			set
			{
				if (!IsManaged)
				{
                    _latestBodyStrength = value;
                    RaisePropertyChanged("LatestBodyStrength");
					return;
				}
                SetNullableDoubleValue("latest_body_strength", value);
			}
        }

        private bool _latestIsMaximumTemperatureLimitReached;
        [MapTo("LatestIsMaximumTemperatureLimitReached")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool LatestIsMaximumTemperatureLimitReached 
        {
			get
			{
				return IsManaged ? GetBooleanValue("LatestIsMaximumTemperatureLimitReached") : _latestIsMaximumTemperatureLimitReached;
			}
			set
			{
				if (!IsManaged)
				{
                    _latestIsMaximumTemperatureLimitReached = value;
                    RaisePropertyChanged("LatestIsMaximumTemperatureLimitReached");
					return;
				}
                SetBooleanValue("LatestIsMaximumTemperatureLimitReached", value);
			}
        }

        private int _currentCableStrengthPercentage;
        [MapTo("current_cable_strength_percentage")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int CurrentCableStrengthPercentage
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("current_cable_strength_percentage") : _currentCableStrengthPercentage;
			}
			set
			{
				if (!IsManaged)
				{
                    _currentCableStrengthPercentage = value;
                    RaisePropertyChanged("CurrentCableStrengthPercentage");
					return;
				}
                SetRealmIntegerValue<int>("current_cable_strength_percentage", value);
			}
        }

        private int _currentBodyStrengthPercentage;
        [MapTo("current_body_strength_percentage")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int CurrentBodyStrengthPercentage
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("current_body_strength_percentage") : _currentBodyStrengthPercentage;
			}
			set
			{
				if (!IsManaged)
				{
                    _currentBodyStrengthPercentage = value;
                    RaisePropertyChanged("CurrentBodyStrengthPercentage");
					return;
				}
                SetRealmIntegerValue<int>("current_body_strength_percentage", value);
			}
        }

		/// <summary>
		/// Inheritance markers default to the string "1" on new unmanaged sensors. They are stored
		/// and serialized as strings.
		/// </summary>
		private String _thresholdInheritance = "1";
        [MapTo("temperature_threshold_inheritance")]
        [JsonProperty("temperature_threshold_inheritance")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String Threshold_Inheritance
        {
			get
			{
				return IsManaged ? GetStringValue("temperature_threshold_inheritance") : _thresholdInheritance;
			}
			set
			{
				if (!IsManaged)
				{
                    _thresholdInheritance = value;
                    RaisePropertyChanged("Threshold_Inheritance");
					return;
				}
                SetStringValue("temperature_threshold_inheritance", value);
			}
        }

		private String _mixInheritance = "1";
        [MapTo("mix_inheritance")]
        [JsonProperty("mix_inheritance")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public String Mix_Inheritance
        {
			get
			{
				return IsManaged ? GetStringValue("mix_inheritance") : _mixInheritance;
			}
			set
			{
				if (!IsManaged)
				{
                    _mixInheritance = value;
                    RaisePropertyChanged("Mix_Inheritance");
					return;
				}
                SetStringValue("mix_inheritance", value);
			}
        }

        private int _sensorType;
        [MapTo("sensor_type")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int SensorType
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("sensor_type") : _sensorType;
			}
			set
			{
				if (!IsManaged)
				{
                    _sensorType = value;
                    RaisePropertyChanged("SensorType");
					return;
				}
                SetRealmIntegerValue<int>("sensor_type", value);
			}
        }

        /// <summary>
        /// Position of the sensor on a floor plan, shown only when IsSensorInFloorPlan is set.
        /// </summary>
        private int _x;
        [MapTo("floorplan_x")]
        [JsonProperty("floorplan_x")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int X
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("floorplan_x") : _x;
			}
			set
			{
				if (!IsManaged)
				{
                    _x = value;
                    RaisePropertyChanged("X");
					return;
				}
                SetRealmIntegerValue<int>("floorplan_x", value);
			}
        }

        private int _y;
        [MapTo("floorplan_y")]
        [JsonProperty("floorplan_y")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int Y
        {
			get
			{
				return IsManaged ? (int)GetRealmIntegerValue<int>("floorplan_y") : _y;
			}
			set
			{
				if (!IsManaged)
				{
                    _y = value;
                    RaisePropertyChanged("Y");
					return;
				}
                SetRealmIntegerValue<int>("floorplan_y", value);
			}
        }

        private bool _isSensorInFloorPlan;
        [MapTo("floorplan_show")]
        [JsonProperty("floorplan_show")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool IsSensorInFloorPlan
        {
			get
			{
				return IsManaged ? GetBooleanValue("floorplan_show") : _isSensorInFloorPlan;
			}
			set
			{
				if (!IsManaged)
				{
                    _isSensorInFloorPlan = value;
                    RaisePropertyChanged("IsSensorInFloorPlan");
					return;
				}
                SetBooleanValue("floorplan_show", value);
			}
        }

        /// <summary>
        /// Replaces the humidity readings in place. The list is cleared first, so null or empty
        /// input leaves it empty. In that case the method returns before raising the
        /// LocalHumiditiesData notification.
        /// </summary>
        public void SetHumidities(IList<float> humidities)
        {
            HumiditiesData.Clear();

            if (humidities == null || humidities.Any() == false)
            {
                return;
            }

            // Values are added one at a time so a managed Realm list is filled through its own
            // Add. The list object itself is never swapped.
            humidities.ForEach(t => HumiditiesData.Add(t));
            OnPropertyChanged(nameof(LocalHumiditiesData));
        }

        /// <summary>
        /// Same clear-then-fill as SetHumidities, but it also raises HasData, which depends only on
        /// the temperature list. With null or empty input, neither notification is raised.
        /// </summary>
        public void SetTemperatures(IList<float> temperatures)
        {
            TemperaturesData.Clear();

            if (temperatures == null || temperatures.Any() == false)
            {
                return;
            }

            temperatures.ForEach(t => TemperaturesData.Add(t));
            OnPropertyChanged(nameof(LocalTemperaturesData));
			OnPropertyChanged(nameof(HasData));
        }

        /// <summary>
        /// Temperature readings in Celsius, serialized as "data". They are read lazily like
        /// HumiditiesData, and every time-based calculation in ExecuteCalculation indexes into this
        /// list.
        /// </summary>
        [MapTo("temperaturesData")]
        [JsonProperty("data")]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public IList<float> TemperaturesData
        {
			get
            {
                if (_temperaturesData == null)
                {
                    if (IsManaged)
                    {
                        _temperaturesData = GetListValue<float>("temperaturesData");
                    }
                    else
                    {
                        _temperaturesData = new List<float>();
                    }
                }

                return _temperaturesData;
            }
        }
        private IList<float> _temperaturesData;

        /// <summary>
        /// Builds a new list on every call, so callers can change it without touching the stored
        /// readings. It returns null (not an empty list) when there are no readings, a plain copy
        /// when the app unit is Celsius, and otherwise each value passed through
        /// ConvertCelsiusToFahrenheit.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public List<float> LocalTemperaturesData
        {
            get
            {
                if (TemperaturesData == null || TemperaturesData.Count() == 0)
                {
                    return null;
                }

                if (AppSettingValues.GetUnit() == UnitType.Celsius)
                {
                    return new List<float>(TemperaturesData);
                }

                var temps = new List<float>();
                foreach (var t in TemperaturesData)
                {
                    temps.Add((float)((double)Equation.ConvertCelsiusToFahrenheit(t)));
                }

                return temps;
            }
        }

        /// <summary>
        /// Same shape as LocalTemperaturesData, applied to HumiditiesData with the same unit branch
        /// and the same conversion call.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public List<float> LocalHumiditiesData
        {
            get
            {

                if (HumiditiesData == null || HumiditiesData.Count() == 0)
                {
                    return null;
                }

                if (AppSettingValues.GetUnit() == UnitType.Celsius)
                {
                    return new List<float>(HumiditiesData);
                }

                var humidities = new List<float>();
                foreach (var hum in HumiditiesData)
                {
                    humidities.Add((float)((double)Equation.ConvertCelsiusToFahrenheit(hum)));
                }

                return humidities;
            }
        }

        /// <summary>
        /// Counts only temperature readings; a sensor with humidity data alone reports false.
        /// </summary>
        public bool HasData
        {
			get
			{
				return (TemperaturesData != null && TemperaturesData.Any());
			}
        }

        #endregion

        #region Application Variables

        /// <summary>
        /// Local image stored in the column "Image", since there is no MapTo. It is not serialized;
        /// CopyToRealm adds the linked LocalImage before setting it.
        /// </summary>
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public LocalImage Image 
        {
			get
			{
				return IsManaged ? GetObjectValue<LocalImage>("Image") : _image;
			}
			set
			{
				if (!IsManaged)
				{
                    _image = value;
                    RaisePropertyChanged("Image");
					return;
				}
                SetObjectValue("Image", value);
			}
        }
		private LocalImage _image;

        /// <summary>
        /// Prefers the remote image. A non-empty ImageLink is turned into a storage URI and fetched
        /// through the cache. Only without a link are the local PNG bytes converted to a JPEG
        /// stream. It returns null when there is neither a link nor local bytes.
        /// </summary>
        public async Task<Stream> GetImageStream()
        {
            if (!string.IsNullOrEmpty(ImageLink))
            {
                return await CacheImageManager.GetAndCacheImage(PropertyGenerator.GetAzureImageURI(ImageLink));
            }

            return Image?.ImageBytes != null ? await ImageManipulator.ConvertPngToJpeg(BytesValue.ToImageStream(Image.ImageBytes)) : null;
        }

        /// <summary>
        /// Section held only in mockup mode, where there are no Realm backlinks to read.
        /// </summary>
        private Section _mockSection;

        /// <summary>
        /// In normal mode this returns the first owning section from the backlink, or null if there
        /// is none, and the setter does nothing. Only in mockup mode is the value stored and
        /// returned from _mockSection.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public Section Section 
        {
			get
			{
                if (GlobalValues.IsMockup)
                {
                    return _mockSection;
                }

                return Owners.FirstOrDefault();
			}
			set
			{
                if (GlobalValues.IsMockup)
                {
                    _mockSection = value;
                }
			}
        }

        /// <summary>
        /// Sync state received from JSON and never stored. The two properties below read its Edit
        /// and Data codes, and fall back to ALREADY_SYNC when no status was received.
        /// </summary>
        [Ignored]
        [JsonProperty("sync_status")]
        public SyncStatus Sync_status { get; set; }

        [Ignored]
        [JsonIgnore]
        public SyncStatusType SyncEditStatus
        {
            get
            {
                return Sync_status != null ? (SyncStatusType)Sync_status.Edit : SyncStatusType.ALREADY_SYNC;
            }
        }

        [Ignored]
        [JsonIgnore]
        public SyncStatusType SyncDataStatus
        {
            get
            {
                return Sync_status != null ? (SyncStatusType)Sync_status.Data : SyncStatusType.ALREADY_SYNC;
            }
        }

        #endregion

        #endregion

        #region Logic

        /// <summary>
        /// Parameterless constructor kept from linker stripping, since RealmHelper.CreateInstance
        /// builds sensors through it.
        /// </summary>
        [Realms.Preserve]
        public Sensor()
        {
        }

        /// <summary>
        /// Value equality over a chosen set of user-editable fields: name, comment, image link, the
        /// threshold and mix UUIDs, pour time, creator and image. UUID, readings and time stamps
        /// other than PouringTimeAt are not compared. The same reference is true at once, and null
        /// or a different runtime type is false.
        /// </summary>
        public override bool Equals(object obj)
        {
			if (this == obj)
			{
				return true;
			}

			if (obj == null)
			{
				return false;
			}
			if (GetType() != obj.GetType())
			{
				return false;
			}

			var sensor = (Sensor)obj;
            if (!VersusTool<string, string>.Equals(this.Name, sensor.Name))
            {
                return false;
            }

            if (!VersusTool<string, string>.Equals(this.Comment, sensor.Comment))
            {
                return false;
            }

			if (!VersusTool<string, string>.Equals(this.ImageLink, sensor.ImageLink))
			{
				return false;
			}

			// Threshold and Mix are compared by their UUIDs, not by reference, so the same
			// threshold loaded twice still counts as equal. Two missing links compare as two null
			// UUIDs.
			if (!VersusTool<string, string>.Equals(this.Threshold?.UUID, sensor.Threshold?.UUID))
            {
                return false;
            }

			if (!VersusTool<Int64, Int64>.Equals(this.PouringTimeAt, sensor.PouringTimeAt))
            {
                return false;
            }

            if (!VersusTool<string, string>.Equals(this.Mix?.UUID, sensor.Mix?.UUID))
            {
                return false;
            }

			if (!VersusTool<string, string>.Equals(this.CreatedBy, sensor.CreatedBy))
			{
				return false;
			}
            
            // When this sensor has an image, the LocalImage's own Equals decides. When it has
            // none, the fallback is a reference comparison, which is true only if the other sensor
            // also has no image.
            return this.Image?.Equals(sensor.Image) ?? this.Image == sensor.Image;
        }

        #region Calculation

        /// <summary>
        /// Output lists filled by ExecuteCalculation. In Celsius mode the TTF branch replaces the
        /// maturity lists with new instances, so references taken earlier from LocalMaturityData
        /// keep the old list. In Fahrenheit mode the same instances are cleared and refilled.
        /// </summary>
        private List<float> _localMaturityData = new List<float>();
        private List<float> _localBodyTempMaturityData = new List<float>();
        private List<float> _localStrengthData = new List<float>();
        private List<float> _localBodyStrengthData = new List<float>();
        private List<float> _localBodyTempStrengthData = new List<float>();
        /// <summary>
        /// Starts at -1 and keeps that value until a calculation runs with a calibrated mix. It is
        /// 0 when the pour time cannot be placed inside the recorded range.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public long TResidu { get; private set; } = -1;
        /// <summary>
        /// The fields below are working copies used only by ExecuteCalculation. They hold the
        /// minute-rounded time stamps, the log interval and the index of the pour reading, plus the
        /// minimums and maximums the public properties report.
        /// </summary>
        private Int32? _indexPourtingAt = null;
        private Int64 _lastPointTimeAt = 0;
        private Int64 _pouringTimeAt = 0;
        private Int64 _startTimeAt = 0;
        private Int64 _logInterval = 0;
        private float? _minimumTemperature;
        private float? _maximumTemperature;
        private float? _minimumHumidity;
        private float? _maximumHumidity;

        [JsonIgnore]
        [Ignored]
        public List<ChartDataModel> ShiftedTemperatureData { get; set; } = new List<ChartDataModel>();

        [JsonIgnore]
        [Ignored]
        public List<ChartDataModel> ShiftedHumiditiesData { get; set; } = new List<ChartDataModel>();

        /// <summary>
        /// Runs in a fixed order: reset the cache, find the last reading time and the pour index,
        /// take the minimum and maximum, then, only with a usable calibrated mix, work out TResidu,
        /// maturity and strength. Each early return leaves the later outputs as the previous run
        /// left them.
        /// </summary>
        public void ExecuteCalculation(bool isBodyTemp = false)
        {
            // The pour index and the four extremes are reset at the start of each run, so a sensor
            // whose data changed does not keep old extremes.
            _indexPourtingAt = 0;
            _minimumTemperature = 0.0f;
            _maximumTemperature = 0.0f;
            _minimumHumidity = 0.0f;
            _maximumHumidity = 0.0f;
            // Integer division followed by multiplication truncates to a whole minute. For example
            // 3,725 s gives 3,720 s, and a negative value such as -59 gives 0.
            _pouringTimeAt = (PouringTimeAt / 60) * 60;
            _startTimeAt = (StartTimeAt / 60) * 60;
            _logInterval = LogInterval;

            // Both helpers receive their outputs by ref. When humidity data exists, the second
            // pair of calls overwrites _lastPointTimeAt and _indexPourtingAt, so the humidity
            // series sets the final values.
            Equation.CalculateLastPointTimeAt(ref _lastPointTimeAt, TemperaturesData, _logInterval, _startTimeAt);
            Equation.CalculateIndexPourtingAt(ref _indexPourtingAt, TemperaturesData, _logInterval, _startTimeAt, _lastPointTimeAt, _pouringTimeAt);
            if (HumiditiesData != null && HumiditiesData.Count > 0)
            {
                Equation.CalculateLastPointTimeAt(ref _lastPointTimeAt, HumiditiesData, _logInterval, _startTimeAt);
                Equation.CalculateIndexPourtingAt(ref _indexPourtingAt, HumiditiesData, _logInterval, _startTimeAt, _lastPointTimeAt, _pouringTimeAt);
            }

            // Without a pour time the extremes cover the whole series. With one, the pour index is
            // passed in so the helper can limit them to the readings from the pour onward.
            if (_pouringTimeAt <= 0)
            {
                if (HumiditiesData != null && HumiditiesData.Count > 0)
                {
                    Equation.CalculateFloatsMaxMinData(ref _minimumHumidity, ref _maximumHumidity, HumiditiesData);
                }

                Equation.CalculateFloatsMaxMinData(ref _minimumTemperature, ref _maximumTemperature, TemperaturesData);
            }
            else
            {
                if (HumiditiesData != null && HumiditiesData.Count > 0)
                {
                    Equation.CalculateFloatsMaxMinData(ref _minimumHumidity, ref _maximumHumidity, HumiditiesData, _indexPourtingAt);
                }

                Equation.CalculateFloatsMaxMinData(ref _minimumTemperature, ref _maximumTemperature, TemperaturesData, _indexPourtingAt);
            }

            // The mix is read once into a local. A missing or uncalibrated mix ends the run after
            // the extremes, leaving TResidu, maturity and strength untouched.
            var currentMix = Mix;
            if (currentMix == null || currentMix.IsWithoutCalibration)
            {
                return;
            }

            // TResidu is the gap in seconds between the pour time and the end of the interval of
            // the reading at the pour index. Example: start 0, interval 30 min, index 2, pour
            // 4,000 s gives 0 + 30·60·3 − 4,000 = 1,400. It is 0 when there is no index or the
            // pour time is not strictly between start and the last reading.
            if (_indexPourtingAt == null || _startTimeAt >= _pouringTimeAt || _pouringTimeAt >= _lastPointTimeAt)
            {
                TResidu = 0;
            }
            else
            {
                TResidu = _startTimeAt + (_logInterval * 60 * (_indexPourtingAt.Value + 1)) - _pouringTimeAt;
            }

            // Strength needs both calibration constants. Without them, maturity is not computed
            // either, and TResidu stays set.
            if (currentMix.A == null || currentMix.B == null)
            {
                return;
            }

            // The TTF method needs a datum temperature. The humidity series, when present, is fed
            // into the body-temperature maturity list, and the temperature series into the main
            // maturity list.
            if (currentMix.MethodType == MethodType.TTF)
            {
                if (currentMix.Datum == null)
                {
                    return;
                }

                var dataTTF = new List<float>();
                var dataBodyTempTTF = new List<float>();

                if (HumiditiesData != null && HumiditiesData.Count > 0)
                {
                    Equation.CalculateMaturityDataTTF(dataBodyTempTTF, HumiditiesData, _indexPourtingAt, TResidu, _logInterval, currentMix.Datum.Value);
                }
                Equation.CalculateMaturityDataTTF(dataTTF, TemperaturesData, _indexPourtingAt, TResidu, _logInterval, currentMix.Datum.Value);

                // Maturity comes out in Celsius units. In Fahrenheit mode every value is converted
                // into the existing cached lists; in Celsius mode the fresh lists are simply taken
                // over.
                if (AppSettingValues.GetUnit().Equals(UnitType.Fahrenheit))
                {
                    _localMaturityData.Clear();
                    _localBodyTempMaturityData.Clear();

                    if (dataTTF != null && dataTTF.Count > 0)
                    {
                        foreach (var t in dataTTF)
                        {
                            _localMaturityData.Add((float)Equation.ConvertMaturityCelsiusToFahrenheit(t));
                        }
                    }

                    if (dataBodyTempTTF != null && dataBodyTempTTF.Count > 0)
                    {
                        foreach (var t in dataBodyTempTTF)
                        {
                            _localBodyTempMaturityData.Add((float)Equation.ConvertMaturityCelsiusToFahrenheit(t));
                        }
                    }
                }
                else
                {
                    _localMaturityData = dataTTF;
                    _localBodyTempMaturityData = dataBodyTempTTF;
                }
            }
            else
            {
                // The other method needs T and also reads Q.Value. These calls write straight into
                // the cached lists, and no Fahrenheit conversion of maturity follows on this
                // branch.
                if (currentMix.T == null)
                {
                    return;
                }

                if (HumiditiesData != null && HumiditiesData.Count > 0)
                {
                    Equation.CalculateMaturityDataEA(_localBodyTempMaturityData, HumiditiesData, _indexPourtingAt, TResidu, _logInterval, currentMix.Q.Value, currentMix.T.Value);
                }

                Equation.CalculateMaturityDataEA(_localMaturityData, TemperaturesData, _indexPourtingAt, TResidu, _logInterval, currentMix.Q.Value, currentMix.T.Value);
            }

            // Copies of the calibration constants are changed, not the mix itself. In Fahrenheit
            // mode, A is converted with the method's own formula (the TTF one also needs B), and B
            // is converted for both methods.
            var calA = currentMix.A;
            var calB = currentMix.B;
            if (AppSettingValues.GetUnit() == UnitType.Fahrenheit)
            {
                if (currentMix.MethodType == MethodType.TTF)
                {
                    if (calB != null && calA != null)
                        calA = (double)Equation.ConvertAMpaToApsi(calA.Value, calB.Value);
                }
                else if (calA != null)
                {
                    calA = Equation.ConvertMpaToPsi(calA.Value);
                }

                if (calB != null)
                    calB = Equation.ConvertBMPatoBpsi(calB.Value);
            }

            // Strength is derived from each maturity list with the same constants and pour index.
            // The body-temperature strength comes from the maturity built from HumiditiesData.
            Equation.CalculateStrengthData(_localBodyTempStrengthData, _localBodyTempMaturityData, _indexPourtingAt, (float)calA, (float)calB);
            Equation.CalculateStrengthData(_localStrengthData, _localMaturityData, _indexPourtingAt, (float)calA, (float)calB);
        }

        /// <summary>
        /// Whole minutes from start to pour, truncated. Example: start 1,000, pour 4,600 gives 60.
        /// Any negative difference, including a pour time of 0 with a later start, returns 999999
        /// instead.
        /// </summary>
        public long MinutesPassedAtPourting
        {
            get
            {
                long pouringTime = PouringTimeAt;
                long startTime = StartTimeAt;
                long minutesPassed = (pouringTime - startTime) / 60;
                return minutesPassed < 0 ? 999999 : minutesPassed;
            }
        }

        /// <summary>
        /// Seconds from start to pour, or 0 when there is no pour time, when the pour time equals
        /// 999999, or when it comes before the start. Example: start 1,000, pour 4,600 gives 3,600;
        /// pour 500 gives 0.
        /// </summary>
        public long SecondsPassedAtPourting
        {
            get
            {
                var pouringTime = PouringTimeAt;
                var startTime = StartTimeAt;
                var seconds = pouringTime - startTime;
                
                return pouringTime == 0 || pouringTime.Equals(999999) || seconds < 0 ? 0 : seconds;
            }
        }

        [JsonIgnore]
        [Ignored]
        public Int32? IndexPourtingAt
        {
            get
            {
                return _indexPourtingAt;
            }
        }

        [JsonIgnore]
        [Ignored]
        public float? MinimumTemperature
        {
            get
            {
                return _minimumTemperature;
            }
        }

        /// <summary>
        /// Stays null until ExecuteCalculation has run. After that, the stored Celsius value is
        /// returned as is or passed through ConvertCelsiusToFahrenheit, depending on the app unit
        /// at the time of the read.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? LocalMinimumTemperature
        {
            get
            {
                if (!_minimumTemperature.HasValue)
                {
                    return null;
                }

                var temperature = _minimumTemperature.Value;
                var value = AppSettingValues.GetUnit() == UnitType.Celsius ? temperature : Equation.ConvertCelsiusToFahrenheit(temperature);
                return (float)(value.Value);
            }
        }

        /// <summary>
        /// The "-" placeholder comes before any unit work. InvariantCulture always gives a dot
        /// decimal, so 21.46 becomes "21.5" in every locale.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string LocalMinimumTemperatureString
        {
            get
            {
                if (!_minimumTemperature.HasValue)
                {
                    return "-";
                }

                return LocalMinimumTemperature.Value.ToString("0.0", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public float? MinimumHumidity
        {
            get
            {
                return _minimumHumidity;
            }
        }

        /// <summary>
        /// Raw humidity with no decimals and no unit conversion, for example 55.4 becoming "55",
        /// unlike the converted, one-decimal LocalMinimumHumidityString.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string MinimumHumidityString
        {
            get
            {
                if (!_minimumHumidity.HasValue)
                {
                    return "-";
                }

                return _minimumHumidity.Value.ToString("0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Minimum humidity with current unit type
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? LocalMinimumHumidity
        {
            get
            {
                if (!_minimumHumidity.HasValue)
                {
                    return null;
                }

                var humidity = _minimumHumidity.Value;
                var value = AppSettingValues.GetUnit() == UnitType.Celsius ? humidity : Equation.ConvertCelsiusToFahrenheit(humidity);
                return (float)(value.Value);
            }
        }

        [JsonIgnore]
        [Ignored]
        public string LocalMinimumHumidityString
        {
            get
            {
                if (!_minimumHumidity.HasValue)
                {
                    return "-";
                }

                return LocalMinimumHumidity.Value.ToString("0.0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Compares the raw minimum humidity with the threshold's lower humidity limit, and counts
        /// equality as reached. A missing threshold or limit, or no calculation yet, compares
        /// against null and gives false.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public bool IsMinimumHumidityLimitReached
        {
			get
			{
                var threshold = Threshold;
                if (threshold != null)
                {
                    if (threshold.HumidityLimitLower != null)
                    {
                        double? minimumHumidity = _minimumHumidity;
                        var threshlowerlimit = threshold.HumidityLimitLower;
                        if (minimumHumidity <= threshlowerlimit)
                        {
                            return true;
                        }
                    }
                }

                return false;
			}
        }

        /// <summary>
        /// Maximum humidity without converting Fahrenheit unit type
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? MaximumHumidity
        {
            get
            {
                return _maximumHumidity;
            }
        }

        [JsonIgnore]
        [Ignored]
        public string MaximumHumidityString
        {
            get
            {
                if (!_maximumHumidity.HasValue)
                {
                    return "-";
                }

                return _maximumHumidity.Value.ToString("0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Maximum humidity with current unit type
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? LocalMaximumHumidity
        {
            get
            {
                if (!_maximumHumidity.HasValue)
                {
                    return null;
                }

                var humidity = _maximumHumidity.Value;
                var value = AppSettingValues.GetUnit() == UnitType.Celsius ? humidity : Equation.ConvertCelsiusToFahrenheit(humidity);
                return (float)(value.Value);
            }
        }

        [JsonIgnore]
        [Ignored]
        public string LocalMaximumHumidityString
        {
            get
            {
                if (!_maximumHumidity.HasValue)
                {
                    return "-";
                }

                return LocalMaximumHumidity.Value.ToString("0.0", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public float? MaximumTemperature
        {
            get
            {
                return _maximumTemperature;
            }
        }

        [JsonIgnore]
        [Ignored]
        public float? LocalMaximumTemperature
        {
            get
            {
                if (!_maximumTemperature.HasValue)
                {
                    return null;
                }

                var temperature = _maximumTemperature.Value;
                var value = AppSettingValues.GetUnit() == UnitType.Celsius ? temperature : Equation.ConvertCelsiusToFahrenheit(temperature);
                return (float)(value.Value);
            }
        }

        /// <summary>
        /// Maximum temperature after convert
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string LocalMaximumTemperatureString
        {
            get
            {
                if (!_maximumTemperature.HasValue)
                {
                    return "-";
                }

                return LocalMaximumTemperature.Value.ToString("0.0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Uses the unconverted maximum, so the threshold's TempLimitUpper is compared on the same
        /// scale as the stored readings. A reading equal to the limit counts as reached; a null
        /// maximum gives false.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public bool IsMaximumTemperatureLimitReached
        {
			get
			{
                ParameterThreshold threshold = Threshold;
                if (threshold != null)
                {
                    if (threshold.TempLimitUpper != null)
                    {
                        var maximumTemperature = _maximumTemperature;
                        var tempupperlimit = threshold.TempLimitUpper;
                        if (maximumTemperature >= tempupperlimit)
                        {
                            return true;
                        }
                    }
                }

                return false;
			}
        }

        /// <summary>
        /// Mirror of the maximum check: true when the stored minimum is at or below TempLimitLower.
        /// A missing threshold, limit or minimum gives false.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public bool IsMinimumTemperatureLimitReached
        {
			get
			{
                ParameterThreshold threshold = Threshold;
                if (threshold != null)
                {
                    if (threshold.TempLimitLower != null)
                    {
                        var minimumTemperature = _minimumTemperature;
                        var templowerlimit = threshold.TempLimitLower;
                        if (minimumTemperature <= templowerlimit)
                        {
                            return true;
                        }
                    }
                }

                return false;
			}
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so changes by the caller affect later reads
        /// and the Maturity value.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public List<float> LocalMaturityData
        {
            get
            {
                return _localMaturityData;
            }
        }

        [JsonIgnore]
        [Ignored]
        public List<float> LocalBodyTempMaturityData
        {
            get
            {
                return _localBodyTempMaturityData;
            }
        }

        /// <summary>
        /// The latest body-temperature maturity is the last list entry. It is null when there is no
        /// pour time, no data, or when that entry is NaN or infinite, so a broken final value is
        /// hidden rather than shown.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? BodyTempMaturity
        {
            get
            {
                if (PouringTimeAt == 0 || _localBodyTempMaturityData == null || _localBodyTempMaturityData.Count() == 0)
                {
                    return null;
                }

                float lastData = _localBodyTempMaturityData.Last();
                return float.IsNaN(lastData) || float.IsInfinity(lastData) ? null : (float?)lastData;
            }
        }

        /// <summary>
        /// Values under 100 keep one decimal and larger ones are rounded to an integer, for example
        /// 87.34 giving "87.3" and 152.6 giving "153"; null gives "-".
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string LocalBodyTempMaturityString
        {
            get
            {
                if (BodyTempMaturity == null)
                {
                    return "-";
                }

                var value = BodyTempMaturity.Value;
                return value < 100 ? value.ToString("F1", CultureInfo.InvariantCulture) : value.ToString("F0", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public List<float> LocalStrengthData
        {
            get
            {
                return _localStrengthData;
            }
        }

        [JsonIgnore]
        [Ignored]
        public List<float> LocalBodyStrengthData
        {
            get
            {
                return _localBodyStrengthData;
            }
        }

        [JsonIgnore]
        [Ignored]
        public List<float> LocalBodyTempStrengthData
        {
            get
            {
                return _localBodyTempStrengthData;
            }
        }

        [JsonIgnore]
        [Ignored]
        public string LocalBodyTempStrengthString
        {
            get
            {
                if (BodyTempStrength == null)
                {
                    return "-";
                }

                var value = BodyTempStrength.Value;
                return value < 100 ? value.ToString("F1", CultureInfo.InvariantCulture) : value.ToString("F0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Same rule as BodyTempMaturity, applied to the main maturity list built from
        /// TemperaturesData.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? Maturity
        {
            get
            {
                if (PouringTimeAt == 0 || _localMaturityData == null || _localMaturityData.Count() == 0)
                {
                    return null;
                }

                float lastData = _localMaturityData.Last();
                return float.IsNaN(lastData) || float.IsInfinity(lastData) ? null : (float?)lastData;
            }
        }

        [JsonIgnore]
        [Ignored]
        public string LocalMaturityString
        {
            get
            {
                if (Maturity == null)
                {
                    return "-";
                }

                var value = Maturity.Value;
                return value < 100 ? value.ToString("F1", CultureInfo.InvariantCulture) : value.ToString("F0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Last body-temperature strength, with the same null cases as the maturity getters: no
        /// pour time, no data, or a final value that is NaN or infinite.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? BodyTempStrength
        {
            get
            {
                if (PouringTimeAt == 0 || _localBodyTempStrengthData == null || _localBodyTempStrengthData.Count() == 0)
                {
                    return null;
                }

                float lastData = _localBodyTempStrengthData.Last();
                return float.IsNaN(lastData) || float.IsInfinity(lastData) ? null : (float?)lastData;
            }
        }

        /// <summary>
        /// Last strength computed from the temperature series. IsStrengthLimitReached and
        /// LocalStrengthString both build on it.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public float? Strength
        {
            get
            {
                if (PouringTimeAt == 0 || _localStrengthData == null || _localStrengthData.Count() == 0)
                {
                    return null;
                }

                float lastData = _localStrengthData.Last();
                return float.IsNaN(lastData) || float.IsInfinity(lastData) ? null : (float?)lastData;
            }
        }

        [JsonIgnore]
        [Ignored]
        public string LocalStrengthString
        {
            get
            {
                if (Strength == null)
                {
                    return "-";
                }

                var value = Strength.Value;
                return value < 100 ? value.ToString("F1", CultureInfo.InvariantCulture) : value.ToString("F0", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Compares the latest strength with the threshold's LocalStrengthLimit once a
        /// StrengthLimit is set, and counts equality as reached. A null Strength makes the lifted
        /// comparison false.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public bool IsStrengthLimitReached
        {
			get
			{
                float? currentStrength = Strength;
                ParameterThreshold threshold = Threshold;
                if (threshold != null)
                {
                    if (threshold.StrengthLimit != null)
                    {
                        var localStrengthLimit = Threshold.LocalStrengthLimit;
                        if (currentStrength >= localStrengthLimit)
                        {
                            return true;
                        }
                    }
                }

                return false;
			}
        }

        /// <summary>
        /// The getter converts the stored UTC seconds to local time. The setter stores UTC seconds
        /// for any real date but stores 0 for default(DateTime), which the other members read as no
        /// pour time.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public DateTime LocalPouringTime
        {
            get
            {
                return DateTimeTool.GetLocalDatetimeFromUTCSeconds(PouringTimeAt);
            }
            set
            {
                if (value.Equals(default(DateTime)) == false && value >= DateTime.MinValue && value <= DateTime.MaxValue)
                {
                    PouringTimeAt = DateTimeTool.GetUTCSecondsFromLocalDatetime(value);
                }
                else
                {
                    PouringTimeAt = 0;
                }
            }
        }

        /// <summary>
        /// Shows "-" for no pour time. Otherwise the ISO-style date is joined to the culture's
        /// short time pattern.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string LocalPouringTimeString
        {
			get
			{
				if (PouringTimeAt == 0 || PouringTimeAt == 0)
				{
					return "-";
				}
                return LocalPouringTime.ToString("yyyy-MM-dd ", CultureInfo.CurrentUICulture) + LocalPouringTime.ToString("t");
			}
        }

        /// <summary>
        /// Unlike LocalPouringTime, the setter has no default-date guard; any DateTime is converted
        /// and stored.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public DateTime LocalStartTime
        {
            get
            {
                return DateTimeTool.GetLocalDatetimeFromUTCSeconds(StartTimeAt);
            }
            set
            {
                StartTimeAt = DateTimeTool.GetUTCSecondsFromLocalDatetime(value);
            }
        }

        /// <summary>
        /// Shows "-" when StartTimeAt is 0; otherwise the long month name, day and year, then "at"
        /// and the short time.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string LocalStartTimeString
        {
			get
			{
				if (StartTimeAt == 0 || StartTimeAt == 0)
				{
					return "-";
				}
                return LocalStartTime.ToString("MMMM dd, yyyy ", CultureInfo.CurrentUICulture) + " at " + LocalStartTime.ToString("t");
			}
        }

        /// <summary>
        /// Builds an unmanaged Sensor. Primitive fields are copied through VersusTool, the same
        /// LocalImage instance is assigned rather than duplicated, and both reading lists are
        /// copied value by value into the clone's own lists through SetTemperatures and
        /// SetHumidities.
        /// </summary>
        public Sensor Copy()
        {
            var cloneSensor = new Sensor();
            VersusTool<Sensor, Sensor>.CopyPrimitiveFields(this, cloneSensor);
            cloneSensor.Image = this.Image;
            cloneSensor.SetTemperatures(TemperaturesData);
            cloneSensor.SetHumidities(HumiditiesData);
            return cloneSensor;
        }

        /// <summary>
        /// A localized prefix joined to a relative time built from DataUpdatedAt.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string LastUpdateString
        {
            get
            {
                return StringService.GetLocalizedString("all_lastupdated") + DateTimeTool.GetTimeDifferenceString(DataUpdatedAt);
            }
        }

        /// <summary>
        /// True for a negative pour time, or a set pour time earlier than the start. Example: start
        /// 1,000 with pour 500 gives true; pour 0 gives false because it means unset.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public bool HasInValidPouringTime
        {
            get
            {
                return PouringTimeAt < 0 || (PouringTimeAt != 0 && PouringTimeAt < StartTimeAt);
            }
        }

        #endregion

        [JsonIgnore]
        private int? _estimatedEndOfLifeDays;

        /// <summary>
        /// Setting it always raises OnPropertyChanged, even when the value is unchanged.
        /// </summary>
        public int? EstimatedEndOfLifeDays
        {
            get => _estimatedEndOfLifeDays;
            set
            {
                _estimatedEndOfLifeDays = value;
                OnPropertyChanged(nameof(EstimatedEndOfLifeDays));
            }
        }

        private bool _isGraphSeen;
        [MapTo("isGraphSeen")]
        [JsonIgnore]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool IsGraphSeen
        {
            get
            {
                return IsManaged ? GetBooleanValue("isGraphSeen") : _isGraphSeen;
            }
            set
            {
                if (!IsManaged)
                {
                    _isGraphSeen = value;
                    RaisePropertyChanged(nameof(IsGraphSeen));
                    return;
                }
                SetBooleanValue("isGraphSeen", value);
            }
        }

        [JsonIgnore]
        [Ignored]
        public long ShiftedStartTime { get; set; }

        [JsonIgnore]
        [Ignored]
        public long ShiftedEndTime { get; set; }

        /// <summary>
        /// An SR3 model with a non-empty CableName shows that name. Every other case falls back to
        /// the localized default label for the cable channel.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string CableLabel
        {
            get
            {
                if (!GlobalValues.IsSR3Sensor(ModelNumber) || String.IsNullOrEmpty(CableName)) 
                {
                    return StringService.GetLocalizedString("temperature_type_cable");
                }

                return CableName;
            }
        }

        /// <summary>
        /// Same rule as CableLabel, using BodyName and the localized body label.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string BodyLabel
        {
            get
            {
                if (!GlobalValues.IsSR3Sensor(ModelNumber) || String.IsNullOrEmpty(BodyName))
                {
                    return StringService.GetLocalizedString("temperature_type_body");
                }

                return BodyName;
            }
        }

        [JsonIgnore]
        [Ignored]
        public string TruncatedCableLabel
        {
            get
            {
                // The label is passed through the Truncate extension with a limit of 12 for tight
                // layouts.
                return CableLabel.Truncate(12);
            }
        }

        [JsonIgnore]
        [Ignored]
        public string TruncatedBodyLabel
        {
            get
            {
                return BodyLabel.Truncate(12);
            }
        }
        #endregion

        /// <summary>
        /// Realm's helper for this class. It makes empty instances, copies field data into a newly
        /// managed object, and reports the primary key.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Realms.Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                return new Sensor();
            }

            /// <summary>
            /// Called once the instance is managed, so each property setter below writes to Realm
            /// while reading from the old backing field. With skipDefaults, only non-default values
            /// are written. For example, a null _comment leaves the Comment column as it is, while
            /// a true _isRead is still written.
            /// </summary>
            [Realms.Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var sensor = (Sensor)instance;

                if (!skipDefaults || sensor._name != null) sensor.Name = sensor._name;
                if (!skipDefaults || sensor._isDeleted) sensor.IsDeleted = sensor._isDeleted;
                if (!skipDefaults || sensor._isDraft) sensor.IsDraft = sensor._isDraft;
                if (!skipDefaults || sensor._dataUpdatedAt != 0) sensor.DataUpdatedAt = sensor._dataUpdatedAt;
                if (!skipDefaults || sensor._editedAt != 0) sensor.EditedAt = sensor._editedAt;
                if (!skipDefaults || sensor._createdAt != 0) sensor.CreatedAt = sensor._createdAt;
                if (!skipDefaults || sensor._deletedAt != 0) sensor.DeletedAt = sensor._deletedAt;
                if (!skipDefaults || sensor._startTimeAtValue != 0) sensor.StartTimeAt = sensor._startTimeAtValue;
                if (!skipDefaults || sensor._pouringTimeAtValue != 0) sensor.PouringTimeAt = sensor._pouringTimeAtValue;
                if (!skipDefaults || sensor._createdBy != null) sensor.CreatedBy = sensor._createdBy;
                if (!skipDefaults || sensor._comment != null) sensor.Comment = sensor._comment;
                if (!skipDefaults || sensor._password != null) sensor.Password = sensor._password;
                if (!skipDefaults || sensor._imageLink != null) sensor.ImageLink = sensor._imageLink;
                if (!skipDefaults || sensor._cableName != null) sensor.CableName = sensor._cableName;
                if (!skipDefaults || sensor._bodyName != null) sensor.BodyName = sensor._bodyName;
                if (!skipDefaults || sensor._macAddress != null) sensor.MacAddress = sensor._macAddress;

                // Drops the cached empty backlink query from the unmanaged state, so the next read
                // of Owners queries the Realm.
                sensor._owners = null;

                // Related objects are added to the same Realm with the same update flag before the
                // link is set. A null field still clears the link.
                if (sensor._threshold != null)
                {
                    sensor.Realm.Add(sensor._threshold, update);
                }
                sensor.Threshold = sensor._threshold;

                if (sensor._mix != null)
                {
                    sensor.Realm.Add(sensor._mix, update);
                }
                sensor.Mix = sensor._mix;

                if (!skipDefaults || sensor._logIntervalValue != 0) sensor.LogInterval = sensor._logIntervalValue;
                if (!skipDefaults || sensor._temperatures != null) sensor.Temperatures = sensor._temperatures;
                if (!skipDefaults || sensor._firmwareVersion != null) sensor.FirmwareVersion = sensor._firmwareVersion;
                if (!skipDefaults || sensor._modelNumber != null) sensor.ModelNumber = sensor._modelNumber;
                if (!skipDefaults || sensor._hardwareVersion != null) sensor.HardwareVersion = sensor._hardwareVersion;
                if (!skipDefaults || sensor._firmwareVersionAndroid != null) sensor.FirmwareVersionAndroid = sensor._firmwareVersionAndroid;
                if (!skipDefaults || sensor._modelNumberAndroid != null) sensor.ModelNumberAndroid = sensor._modelNumberAndroid;
                if (!skipDefaults || sensor._hardwareVersionAndroid != null) sensor.HardwareVersionAndroid = sensor._hardwareVersionAndroid;
                if (!skipDefaults || sensor._deviceType != 0) sensor.DeviceType = sensor._deviceType;
                if (!skipDefaults || sensor._humidities != null) sensor.Humidities = sensor._humidities;

                // The unmanaged list is kept aside and the cache is set to null, so HumiditiesData
                // returns the Realm list. That list is cleared only when defaults are not skipped,
                // and the saved values are then appended in order.
                if (!skipDefaults || sensor._humiditiesData != null)
                {
                    var humidities = sensor._humiditiesData;
                    sensor._humiditiesData = null;
                    if (!skipDefaults)
                    {
                        sensor.HumiditiesData.Clear();
                    }

                    if (humidities != null)
                    {
                        foreach (var humidity in humidities)
                        {
                            sensor.HumiditiesData.Add(humidity);
                        }
                    }
                }

                if (!skipDefaults || sensor._isRead) sensor.IsRead = sensor._isRead;
                if (!skipDefaults || sensor._isAIIgnored) sensor.IsAIIgnored = sensor._isAIIgnored;
                if (!skipDefaults || sensor._debugBuildDate != null) sensor.DebugBuildDate = sensor._debugBuildDate;
                // These nullable values are written without the skipDefaults check, so a null
                // always overwrites the column.
                sensor.DebugResetCount = sensor._debugResetCount;
                sensor.DebugResetCause = sensor._debugResetCause;
                if (!skipDefaults || sensor._batteryLevel != 0f) sensor.BatteryLevel = sensor._batteryLevel;
                sensor.DebugErrorCause = sensor._debugErrorCause;
                sensor.LatestStrength = sensor._latestStrength;
                sensor.LatestBodyStrength = sensor._latestBodyStrength;
                if (!skipDefaults || sensor._latestIsMaximumTemperatureLimitReached) sensor.LatestIsMaximumTemperatureLimitReached = sensor._latestIsMaximumTemperatureLimitReached;
                if (!skipDefaults || sensor._currentCableStrengthPercentage != 0) sensor.CurrentCableStrengthPercentage = sensor._currentCableStrengthPercentage;
                if (!skipDefaults || sensor._currentBodyStrengthPercentage != 0) sensor.CurrentBodyStrengthPercentage = sensor._currentBodyStrengthPercentage;
                if (!skipDefaults || sensor._thresholdInheritance != null) sensor.Threshold_Inheritance = sensor._thresholdInheritance;
                if (!skipDefaults || sensor._mixInheritance != null) sensor.Mix_Inheritance = sensor._mixInheritance;
                if (!skipDefaults || sensor._sensorType != 0) sensor.SensorType = sensor._sensorType;
                if (!skipDefaults || sensor._x != 0) sensor.X = sensor._x;
                if (!skipDefaults || sensor._y != 0) sensor.Y = sensor._y;
                if (!skipDefaults || sensor._isSensorInFloorPlan) sensor.IsSensorInFloorPlan = sensor._isSensorInFloorPlan;

                // Same hand-over as for the humidity list, this time for the temperature readings.
                if (!skipDefaults || sensor._temperaturesData != null)
                {
                    var temperatures = sensor._temperaturesData;
                    sensor._temperaturesData = null;
                    if (!skipDefaults)
                    {
                        sensor.TemperaturesData.Clear();
                    }

                    if (temperatures != null)
                    {
                        foreach (var temperature in temperatures)
                        {
                            sensor.TemperaturesData.Add(temperature);
                        }
                    }
                }

                if (sensor._image != null)
                {
                    sensor.Realm.Add(sensor._image, update);
                }
                sensor.Image = sensor._image;

                if (!skipDefaults || sensor._isGraphSeen) sensor.IsGraphSeen = sensor._isGraphSeen;
            }

            /// <summary>
            /// The key is always present because UUID starts as a new GUID, so this returns true
            /// with no other checks.
            /// </summary>
            [Realms.Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                value = ((Sensor)instance).UUID;
                return true;
            }
        }
    }
}
