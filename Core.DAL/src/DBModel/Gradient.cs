/*
 * Defines a Realm-persisted gradient record that is also serialized to and from JSON. It holds
 * owner and name strings, deletion and draft flags, four epoch-style timestamps, a linked
 * threshold object and a list of sensors. Each persisted property reads and writes Realm storage
 * under its mapped name once the object is managed. Before that, it uses a private backing field
 * and raises PropertyChanged. The nested helper creates instances, pushes those backing-field
 * values into storage when the object is added, and reports the UUID as the primary key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
using Realms.Weaving;
using Core.DAL.JsonModel;
using Core.Utility;

namespace Core.DAL.DBModel
{
    using System.ComponentModel;
    /// <summary>
    /// Properties marked Ignored are not stored in Realm. Every other property follows the same
    /// pattern: it branches on IsManaged, so the same instance works both detached and attached.
    /// </summary>
    [Preserve(true, false)]
    [Woven(typeof(RealmHelper))]
    public class Gradient : RealmObject, IEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// This is not stored in Realm, but it still goes into JSON as sync_status, so it only
        /// lives in memory and on the wire.
        /// </summary>
        [Ignored]
        [JsonProperty("sync_status")]
        public SyncStatusType SyncStatus { get; set; }

        /// <summary>
        /// Computed from DataUpdatedAt on every read. It is neither stored nor serialized, and it
        /// follows whichever source DataUpdatedAt is reading from.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public DateTime DataUpdatedDateTime { get { return DateTimeTool.RevertDateTimeFromSecond(DataUpdatedAt); } }

        [Ignored]
        [JsonIgnore]
        public DateTime EditedDateTime { get { return DateTimeTool.RevertDateTimeFromSecond(EditedAt); } }

        /// <summary>
        /// Each new detached instance gets a fresh GUID string as its default key, so two new
        /// gradients never share a UUID unless one is assigned.
        /// </summary>
        private string uUID = Guid.NewGuid().ToString();
        [PrimaryKey]
        [MapTo("uuid")]
        [JsonProperty("uuid")]
        [Preserve]
        [WovenProperty]
        public string UUID
        {
            get
            {
                if (IsManaged) return GetStringValue("uuid");
                return uUID;
            }
            set
            {
                // Writes use the unique-value setter because this is the primary key. Other string
                // properties use the plain setter.
                if (IsManaged) SetStringValueUnique("uuid", value);
                else
                {
                    uUID = value;
                    RaisePropertyChanged("UUID");
                }
            }
        }

        /// <summary>
        /// Defaults to an empty string rather than null. With skipDefaults, CopyToRealm therefore
        /// still writes it, because its null check does not skip an empty string.
        /// </summary>
        private string companyUUID = "";
        [MapTo("companyUUID")]
        [JsonProperty("company_uuid")]
        [Preserve]
        [WovenProperty]
        public string CompanyUUID
        {
            get
            {
                if (IsManaged) return GetStringValue("companyUUID");
                return companyUUID;
            }
            set
            {
                if (IsManaged) SetStringValue("companyUUID", value);
                else
                {
                    companyUUID = value;
                    RaisePropertyChanged("CompanyUUID");
                }
            }
        }


        private string name;
        [MapTo("name")]
        [JsonProperty("name")]
        [Preserve]
        [WovenProperty]
        public string Name
        {
            get
            {
                if (IsManaged) return GetStringValue("name");
                return name;
            }
            set
            {
                if (IsManaged) SetStringValue("name", value);
                else
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        private bool isDeleted;
        [MapTo("isDeleted")]
        [JsonProperty("is_deleted")]
        [Preserve]
        [WovenProperty]
        public bool IsDeleted
        {
            get
            {
                if (IsManaged) return GetBooleanValue("isDeleted");
                return isDeleted;
            }
            set
            {
                if (IsManaged) SetBooleanValue("isDeleted", value);
                else
                {
                    isDeleted = value;
                    RaisePropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// There is no JsonProperty here, so Json.NET serializes this under its property name
        /// instead of a snake_case key.
        /// </summary>
        private bool isDraft;
        [MapTo("isDraft")]
        [Preserve]
        [WovenProperty]
        public bool IsDraft
        {
            get
            {
                if (IsManaged) return GetBooleanValue("isDraft");
                return isDraft;
            }
            set
            {
                if (IsManaged) SetBooleanValue("isDraft", value);
                else
                {
                    isDraft = value;
                    RaisePropertyChanged("IsDraft");
                }
            }
        }

        private long editedAt;
        [MapTo("editedAt")]
        [JsonProperty("edited_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long EditedAt
        {
            get
            {
                if (IsManaged) return (long)GetRealmIntegerValue<long>("editedAt");
                return editedAt;
            }
            set
            {
                if (IsManaged) SetRealmIntegerValue<long>("editedAt", value);
                else
                {
                    editedAt = value;
                    RaisePropertyChanged("EditedAt");
                }
            }
        }

        private long createdAt;
        [MapTo("createdAt")]
        [JsonProperty("created_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long CreatedAt
        {
            get
            {
                if (IsManaged) return (long)GetRealmIntegerValue<long>("createdAt");
                return createdAt;
            }
            set
            {
                if (IsManaged) SetRealmIntegerValue<long>("createdAt", value);
                else
                {
                    createdAt = value;
                    RaisePropertyChanged("CreatedAt");
                }
            }
        }

        private long deletedAt;
        [MapTo("deletedAt")]
        [JsonProperty("deleted_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long DeletedAt
        {
            get
            {
                if (IsManaged) return (long)GetRealmIntegerValue<long>("deletedAt");
                return deletedAt;
            }
            set
            {
                if (IsManaged) SetRealmIntegerValue<long>("deletedAt", value);
                else
                {
                    deletedAt = value;
                    RaisePropertyChanged("DeletedAt");
                }
            }
        }

        private long dataUpdatedAt;
        [MapTo("dataUpdatedAt")]
        [JsonProperty("data_updated_at_timestamp")]
        [Preserve]
        [WovenProperty]
        public long DataUpdatedAt
        {
            get
            {
                if (IsManaged) return (long)GetRealmIntegerValue<long>("dataUpdatedAt");
                return dataUpdatedAt;
            }
            set
            {
                if (IsManaged) SetRealmIntegerValue<long>("dataUpdatedAt", value);
                else
                {
                    dataUpdatedAt = value;
                    RaisePropertyChanged("DataUpdatedAt");
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps the threshold out of JSON. It is only persisted as a Realm link.
        /// </summary>
        private ParameterThreshold gradientThreshold;
        [MapTo("gradientThreshold")]
        [JsonIgnore]
        [Preserve]
        [WovenProperty]
        public ParameterThreshold GradientThreshold
        {
            get
            {
                if (IsManaged) return GetObjectValue<ParameterThreshold>("gradientThreshold");
                return gradientThreshold;
            }
            set
            {
                if (IsManaged) SetObjectValue<ParameterThreshold>("gradientThreshold", value);
                else
                {
                    gradientThreshold = value;
                    RaisePropertyChanged("GradientThreshold");
                }
            }
        }

        /// <summary>
        /// This is a cache filled lazily by the getter. CopyToRealm relies on being able to reset
        /// it to null.
        /// </summary>
        private IList<Sensor> gradientSensors;
        [MapTo("gradientSensors")]
        [JsonProperty("sensors")]
        [Preserve]
        [WovenProperty]
        public IList<Sensor> GradientSensors
        {
            // On first access, the getter caches either the Realm-backed list (when managed) or a
            // new empty List. A list cached while detached stays cached after the object becomes
            // managed, until something sets this field back to null.
            get { return gradientSensors ?? (gradientSensors = IsManaged ? GetListValue<Sensor>("gradientSensors") : new List<Sensor>()); }
        }

        [Preserve]
        public Gradient()
        {
        }

        /// <summary>
        /// Equality uses only Name, GradientThreshold and GradientSensors. UUID, CompanyUUID, the
        /// flags and the timestamps are not compared, so two records with different keys can be
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            Gradient other = (Gradient) obj;
            // The threshold and the sensor list are compared with Object.Equals, which delegates
            // to their own Equals overrides, if any.
            return VersusTool<string, string>.Equals(this.Name, other.Name) &&
                   Object.Equals(this.GradientThreshold, other.GradientThreshold) &&
                   Object.Equals(this.GradientSensors, other.GradientSensors);
        }

        /// <summary>
        /// Returns a new detached instance. It starts with its own fresh UUID and is then populated
        /// by VersusTool.CopyPrimitiveFields.
        /// </summary>
        public Gradient Copy()
        {
            Gradient gradient = new Gradient();
            VersusTool<Gradient, Gradient>.CopyPrimitiveFields(this, gradient);
            return gradient;
        }

        /// <summary>
        /// Realm calls this helper through the Woven attribute on the class to construct instances,
        /// copy values in and read the key.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                return new Gradient();
            }

            /// <summary>
            /// The method reads the private backing fields, which still hold the values set while
            /// detached. It writes them through the public setters, which store them in Realm only
            /// because IsManaged is already true. With skipDefaults, a field left at its default is
            /// not written: for example, editedAt 0 leaves EditedAt untouched, while editedAt 1700
            /// writes 1700. UUID is not written here; it reaches Realm through
            /// TryGetPrimaryKeyValue.
            /// </summary>
            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                Gradient gradient = (Gradient)instance;
                if (!skipDefaults || gradient.companyUUID != null)
                    gradient.CompanyUUID = gradient.companyUUID;
                if (!skipDefaults || gradient.name != null)
                    gradient.Name = gradient.name;
                if (!skipDefaults || gradient.isDeleted)
                    gradient.IsDeleted = gradient.isDeleted;
                if (!skipDefaults || gradient.isDraft)
                    gradient.IsDraft = gradient.isDraft;
                if (!skipDefaults || gradient.editedAt != 0L)
                    gradient.EditedAt = gradient.editedAt;
                if (!skipDefaults || gradient.createdAt != 0L)
                    gradient.CreatedAt = gradient.createdAt;
                if (!skipDefaults || gradient.deletedAt != 0L)
                    gradient.DeletedAt = gradient.deletedAt;
                if (!skipDefaults || gradient.dataUpdatedAt != 0L)
                    gradient.DataUpdatedAt = gradient.dataUpdatedAt;
                // A non-null threshold must be added to the Realm (or updated in it, depending on
                // update) before it can be assigned as a link.
                if (gradient.gradientThreshold != null)
                    gradient.Realm.Add<ParameterThreshold>(gradient.gradientThreshold, update);
                // This assignment runs even with skipDefaults, so a null threshold also clears the
                // stored link.
                gradient.GradientThreshold = gradient.gradientThreshold;
                if (!skipDefaults || gradient.gradientSensors != null)
                {
                    // The detached list is kept in a local variable, and the cache is then set to
                    // null. The next GradientSensors access will then fetch the managed list
                    // instead of returning the old in-memory one.
                    IList<Sensor> sensors = gradient.gradientSensors;
                    gradient.gradientSensors = null;
                    // The stored list is emptied only when defaults are not skipped. With
                    // skipDefaults, the sensors are appended to whatever the stored list already
                    // holds.
                    if (!skipDefaults)
                        gradient.GradientSensors.Clear();
                    if (sensors != null)
                    {
                        // Each sensor is first added to the Realm (honouring update) and then
                        // linked. For three detached sensors with skipDefaults false, the stored
                        // list ends with exactly those three, in their original order.
                        for (int i = 0; i < sensors.Count; i++)
                        {
                            gradient.Realm.Add<Sensor>(sensors[i], update);
                            gradient.GradientSensors.Add(sensors[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// This always reports success. The key is whatever UUID returns: the stored value when
            /// managed, otherwise the backing field with its generated GUID.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                Gradient gradient = (Gradient)instance;
                value = gradient.UUID;
                return true;
            }
        }
    }
}
