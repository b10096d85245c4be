/*
 * Defines a producer record with contact details, timestamps and a list of plants, stored by Realm
 * and serialized to JSON under its own field names. Each stored property uses its private backing
 * field while unmanaged and the database once IsManaged is true. When the object is added to a
 * realm, the nested RealmHelper's CopyToRealm moves the backing values into the database through
 * those setters. Plants is the forward link that Realm follows backwards to fill Plant.Owners.
 * Adding a plant here therefore makes this producer appear among that plant's owners, and
 * Plant.Producer can then return it.
 */
using System;
using System.Collections.Generic;
using Core.DAL.JsonModel;
using Realms;
using Realms.Weaving;
using Newtonsoft.Json;
using Core.Utility;

namespace Core.DAL.DBModel
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Producer.RealmHelper))]
    public class Producer : RealmObject, IEntity
    {
        private string name;
        private string country;
        private bool isDeleted;
        private string logo;
        private string address;
        private string phoneNumber;
        private string style;
        private string url;
        private string email;
        private long editedAt;
        private long createdAt;
        private long deletedAt;
        /// <summary>
        /// Cache for Plants: null until first read, then the managed list or a plain List.
        /// </summary>
        private IList<Plant> plants;

        /// <summary>
        /// Primary key. Until the object is stored it holds the uuid field's generated GUID string.
        /// Managed writes go through the unique-value setter used for primary keys.
        /// </summary>
        [PrimaryKey, MapTo("uuid"), JsonProperty("uuid"), Preserve, WovenProperty]
        public string UUID
        {
            get => IsManaged ? GetStringValue("uuid") : uuid;
            set
            {
                if (!IsManaged)
                {
                    uuid = value;
                    RaisePropertyChanged(nameof(UUID));
                }
                else
                    SetStringValueUnique("uuid", value);
            }
        }

        [MapTo("name"), JsonProperty("name"), Preserve, WovenProperty]
        public string Name
        {
            get => IsManaged ? GetStringValue("name") : name;
            set
            {
                if (!IsManaged)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
                else
                    SetStringValue("name", value);
            }
        }

        [MapTo("country"), JsonProperty("country"), Preserve, WovenProperty]
        public string Country
        {
            get => IsManaged ? GetStringValue("country") : country;
            set
            {
                if (!IsManaged)
                {
                    country = value;
                    RaisePropertyChanged(nameof(Country));
                }
                else
                    SetStringValue("country", value);
            }
        }

        /// <summary>
        /// Only the flag changes here; DeletedAt is a separate property that callers set
        /// themselves.
        /// </summary>
        [MapTo("isDeleted"), JsonProperty("is_deleted"), Preserve, WovenProperty]
        public bool IsDeleted
        {
            get => IsManaged ? GetBooleanValue("isDeleted") : isDeleted;
            set
            {
                if (!IsManaged)
                {
                    isDeleted = value;
                    RaisePropertyChanged(nameof(IsDeleted));
                }
                else
                {
                    SetBooleanValue("isDeleted", value);
                }
            }
        }

        [MapTo("logo"), JsonProperty("logo"), Preserve, WovenProperty]
        public string Logo
        {
            get => IsManaged ? GetStringValue("logo") : logo;
            set
            {
                if (!IsManaged)
                {
                    logo = value;
                    RaisePropertyChanged(nameof(Logo));
                }
                else
                    SetStringValue("logo", value);
            }
        }

        [MapTo("address"), JsonProperty("address"), Preserve, WovenProperty]
        public string Address
        {
            get => IsManaged ? GetStringValue("address") : address;
            set
            {
                if (!IsManaged)
                {
                    address = value;
                    RaisePropertyChanged(nameof(Address));
                }
                else
                    SetStringValue("address", value);
            }
        }

        /// <summary>
        /// The database column is phone, not phoneNumber, and JSON uses phone too. Renaming the
        /// property does not change either name.
        /// </summary>
        [MapTo("phone"), JsonProperty("phone"), Preserve, WovenProperty]
        public string PhoneNumber
        {
            get => IsManaged ? GetStringValue("phone") : phoneNumber;
            set
            {
                if (!IsManaged)
                {
                    phoneNumber = value;
                    RaisePropertyChanged(nameof(PhoneNumber));
                }
                else
                    SetStringValue("phone", value);
            }
        }

        [MapTo("style"), JsonProperty("style"), Preserve, WovenProperty]
        public string Style
        {
            get => IsManaged ? GetStringValue("style") : style;
            set
            {
                if (!IsManaged)
                {
                    style = value;
                    RaisePropertyChanged(nameof(Style));
                }
                else
                    SetStringValue("style", value);
            }
        }

        [MapTo("url"), JsonProperty("url"), Preserve, WovenProperty]
        public string Url
        {
            get => IsManaged ? GetStringValue("url") : url;
            set
            {
                if (!IsManaged)
                {
                    url = value;
                    RaisePropertyChanged(nameof(Url));
                }
                else
                    SetStringValue("url", value);
            }
        }

        [MapTo("email"), JsonProperty("email"), Preserve, WovenProperty]
        public string Email
        {
            get => IsManaged ? GetStringValue("email") : email;
            set
            {
                if (!IsManaged)
                {
                    email = value;
                    RaisePropertyChanged(nameof(Email));
                }
                else
                    SetStringValue("email", value);
            }
        }

        /// <summary>
        /// Stored as editedAt but serialized as edited_at_timestamp. The managed getter casts
        /// Realm's integer wrapper to long. CreatedAt and DeletedAt follow the same pattern.
        /// </summary>
        [MapTo("editedAt"), JsonProperty("edited_at_timestamp"), Preserve, WovenProperty]
        public long EditedAt
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>("editedAt") : editedAt;
            set
            {
                if (!IsManaged)
                {
                    editedAt = value;
                    RaisePropertyChanged(nameof(EditedAt));
                }
                else
                    SetRealmIntegerValue<long>("editedAt", value);
            }
        }

        [MapTo("createdAt"), JsonProperty("created_at_timestamp"), Preserve, WovenProperty]
        public long CreatedAt
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>("createdAt") : createdAt;
            set
            {
                if (!IsManaged)
                {
                    createdAt = value;
                    RaisePropertyChanged(nameof(CreatedAt));
                }
                else
                    SetRealmIntegerValue<long>("createdAt", value);
            }
        }

        [MapTo("deletedAt"), JsonProperty("deleted_at_timestamp"), Preserve, WovenProperty]
        public long DeletedAt
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>("deletedAt") : deletedAt;
            set
            {
                if (!IsManaged)
                {
                    deletedAt = value;
                    RaisePropertyChanged(nameof(DeletedAt));
                }
                else
                    SetRealmIntegerValue<long>("deletedAt", value);
            }
        }

        /// <summary>
        /// Lazily resolves to the managed list once stored, or to a plain List while unmanaged.
        /// With no setter, callers edit the contents. Any Plant in this list reports this producer
        /// through its Owners backlink.
        /// </summary>
        [MapTo("plants"), JsonProperty("plants"), Preserve, WovenProperty]
        public IList<Plant> Plants
        {
            get
            {
                if (plants == null)
                    plants = IsManaged ? GetListValue<Plant>("plants") : new List<Plant>();
                return plants;
            }

        }

        /// <summary>
        /// Ignored by Realm, so it is never stored and is lost when the object is read back from
        /// the database. JSON still carries it as sync_status.
        /// </summary>
        [Ignored, JsonProperty("sync_status")]
        public SyncStatusType SyncStatus { get; set; }

        /// <summary>
        /// Initialized on every construction, including by RealmHelper.CreateInstance, so each new
        /// producer gets its own GUID string. The managed UUID getter never reads it.
        /// </summary>
        private string uuid = System.Guid.NewGuid().ToString();

        [Preserve]
        public Producer()
        {
        }

        /// <summary>
        /// Returns a new unmanaged Producer filled by VersusTool.CopyPrimitiveFields. It starts
        /// with its own generated uuid before that call runs.
        /// </summary>
        public Producer Copy()
        {
            var newTarget = new Producer();
            VersusTool<Producer, Producer>.CopyPrimitiveFields(this, newTarget);
            return newTarget;
        }

        /// <summary>
        /// Linked through the Woven attribute so Realm can create producers and copy their
        /// unmanaged state into the database.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                return new Producer();
            }

            /// <summary>
            /// Called after the instance turns managed: each setter writes to the database while
            /// the right-hand side reads the still-present backing field. With skipDefaults false,
            /// every field is written, including null strings and zero timestamps. With
            /// skipDefaults true, only fields that differ from their defaults are written.
            /// </summary>
            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var producer = (Producer)instance;
                if (!skipDefaults || producer.name != null)
                    producer.Name = producer.name;
                if (!skipDefaults || producer.country != null)
                    producer.Country = producer.country;
                // The false default counts as unset. So with skipDefaults, a producer whose
                // isDeleted is false does not overwrite a stored true.
                if (!skipDefaults || producer.isDeleted)
                    producer.IsDeleted = producer.isDeleted;
                if (!skipDefaults || producer.logo != null)
                    producer.Logo = producer.logo;
                if (!skipDefaults || producer.address != null)
                    producer.Address = producer.address;
                if (!skipDefaults || producer.phoneNumber != null)
                    producer.PhoneNumber = producer.phoneNumber;
                if (!skipDefaults || producer.style != null)
                    producer.Style = producer.style;
                if (!skipDefaults || producer.url != null)
                    producer.Url = producer.url;
                if (!skipDefaults || producer.email != null)
                    producer.Email = producer.email;
                // Zero counts as unset. A producer with editedAt 0 and skipDefaults true leaves
                // the stored editedAt untouched.
                if (!skipDefaults || producer.editedAt != 0L)
                    producer.EditedAt = producer.editedAt;
                if (!skipDefaults || producer.createdAt != 0L)
                    producer.CreatedAt = producer.createdAt;
                if (!skipDefaults || producer.deletedAt != 0L)
                    producer.DeletedAt = producer.deletedAt;
                if (!skipDefaults || producer.plants != null)
                {
                    // Keeps the unmanaged list, then nulls the cache so Plants below resolves to
                    // the managed list instead of the one being iterated.
                    var unmanagedPlants = producer.plants;
                    producer.plants = null;
                    // A full copy empties the stored list first; with skipDefaults the incoming
                    // plants are appended to the existing ones.
                    if (!skipDefaults)
                        producer.Plants.Clear();
                    if (unmanagedPlants != null)
                    {
                        foreach (var plant in unmanagedPlants)
                        {
                            // Each plant goes into the realm, honouring update, before it is
                            // linked here. A plant whose UUID already exists is therefore matched
                            // by its primary key rather than treated as new.
                            producer.Realm.Add(plant, update);
                            producer.Plants.Add(plant);
                        }
                    }
                }
            }

            /// <summary>
            /// Reports UUID as the primary key and always returns true.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                value = ((Producer)instance).UUID;
                return true;
            }
        }

    }
}
