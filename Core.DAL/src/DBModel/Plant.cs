/*
 * Defines a plant record that Realm stores and that also serializes to JSON under its own field
 * names. Each stored property uses its private backing field while the object is unmanaged, and
 * uses the database once IsManaged is true. The nested RealmHelper's CopyToRealm bridges the two
 * states: when the object is added to a realm, it replays the backing fields through the property
 * setters. Owners is not stored but derived from Producer.Plants. Producer picks the first owner
 * unless GlobalValues.IsMockup is set, in which case a locally held producer is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL.JsonModel;
using Core.Utility;
using Newtonsoft.Json;
using Realms;
using Realms.Weaving;

namespace Core.DAL.DBModel
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Plant.RealmHelper))]
    public class Plant : RealmObject, IEntity
    {
        private string name;
        private bool isDeleted;
        /// <summary>
        /// Cache for Owners: null until first read, then either the live backlink query or an empty
        /// queryable.
        /// </summary>
        private IQueryable<Producer> owners;
        /// <summary>
        /// Read and written only when GlobalValues.IsMockup is true.
        /// </summary>
        private Producer _mockProducer;
        private string country;
        private string state;
        private string city;
        private long editedAt;
        private long createdAt;
        private long deletedAt;
        /// <summary>
        /// Cache for Mixes: null until first read, then either the managed list or a plain List.
        /// </summary>
        private IList<ConcreteMix> mixes;

        /// <summary>
        /// Primary key. While unmanaged it holds the uuid field's generated GUID string, so a new
        /// plant has a key before it is stored. Once managed, writes go through the unique-value
        /// setter used for primary keys.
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

        /// <summary>
        /// The setter changes only this flag and leaves DeletedAt as it is, so callers keep the two
        /// in step.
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

        /// <summary>
        /// Realm computes this from every Producer whose Plants list contains this plant. The
        /// result is cached, so an empty queryable read before the plant is stored would stick
        /// until CopyToRealm resets owners.
        /// </summary>
        [Backlink(nameof(Producer.Plants)), JsonIgnore, Preserve, WovenProperty]
        public IQueryable<Producer> Owners
        {
            get
            {
                if (owners == null)
                    owners = IsManaged ? GetBacklinks<Producer>(nameof(Owners)) : Enumerable.Empty<Producer>().AsQueryable();
                return owners;
            }
        }

        /// <summary>
        /// Not persisted or serialized. Outside mockup mode the setter does nothing and the getter
        /// returns the first owning producer, or null when no producer lists this plant.
        /// </summary>
        [Ignored, JsonIgnore]
        public Producer Producer
        {
            get => GlobalValues.IsMockup ? _mockProducer : Owners.FirstOrDefault();
            set
            {
                if (GlobalValues.IsMockup)
                    _mockProducer = value;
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

        [MapTo("state"), JsonProperty("state"), Preserve, WovenProperty]
        public string State
        {
            get => IsManaged ? GetStringValue("state") : state;
            set
            {
                if (!IsManaged)
                {
                    state = value;
                    RaisePropertyChanged(nameof(State));
                }
                else
                    SetStringValue("state", value);
            }
        }

        [MapTo("city"), JsonProperty("city"), Preserve, WovenProperty]
        public string City
        {
            get => IsManaged ? GetStringValue("city") : city;
            set
            {
                if (!IsManaged)
                {
                    city = value;
                    RaisePropertyChanged(nameof(City));
                }
                else
                    SetStringValue("city", value);
            }
        }



        [MapTo("editedAt"), JsonProperty("edited_at_timestamp"), Preserve, WovenProperty]
        public long EditedAt
        {
            // Stored as editedAt but serialized as edited_at_timestamp. The managed branch casts
            // Realm's integer wrapper back to long.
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
        /// There is no setter, so callers change the list's contents rather than replace it.
        /// </summary>
        [MapTo("mixes"), JsonProperty("mixes"), Preserve, WovenProperty]
        public IList<ConcreteMix> Mixes
        {
            get
            {
                if (mixes == null)
                    mixes = IsManaged ? GetListValue<ConcreteMix>("mixes") : new List<ConcreteMix>();
                return mixes;
            }
        }

        /// <summary>
        /// Ignored by Realm, so it lives only on this instance and is never stored, yet JSON still
        /// reads and writes it as sync_status.
        /// </summary>
        [Ignored, JsonProperty("sync_status")]
        public SyncStatusType SyncStatus { get; set; }

        /// <summary>
        /// Recomputed from EditedAt via DateTimeTool.RevertDateTimeFromSecond on every read. It is
        /// neither stored nor serialized.
        /// </summary>
        [Ignored, JsonIgnore]
        public DateTime EditedDateTime => DateTimeTool.RevertDateTimeFromSecond(EditedAt);

        [Preserve]
        public Plant()
        {
        }

        /// <summary>
        /// Runs for every construction, including instances from RealmHelper.CreateInstance, so
        /// each gets a fresh GUID string. The UUID getter ignores this field for managed objects.
        /// </summary>
        private string uuid = System.Guid.NewGuid().ToString();

        /// <summary>
        /// Returns a new unmanaged Plant filled by VersusTool.CopyPrimitiveFields. The target
        /// already carries its own generated uuid before that call runs.
        /// </summary>
        public Plant Copy()
        {
            var newTarget = new Plant();
            VersusTool<Plant, Plant>.CopyPrimitiveFields(this,newTarget);
            return newTarget;
        }

        /// <summary>
        /// Linked through the Woven attribute so Realm can create plants and move their unmanaged
        /// state into the database.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                return new Plant();
            }

            /// <summary>
            /// Runs once the instance is managed, so each setter writes to the database while the
            /// right-hand side still reads the unmanaged backing field. With skipDefaults true,
            /// fields at their default are skipped. For example, a plant with city null and
            /// createdAt 0 writes neither, leaving the stored row's values.
            /// </summary>
            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var plant = (Plant)instance;
                if (!skipDefaults || plant.name != null)
                    plant.Name = plant.name;
                if (!skipDefaults || plant.isDeleted)
                    plant.IsDeleted = plant.isDeleted;
                // Drops any cached empty queryable so the next Owners read builds the live
                // backlink query.
                plant.owners = null;
                if (!skipDefaults || plant.country != null)
                    plant.Country = plant.country;
                if (!skipDefaults || plant.state != null)
                    plant.State = plant.state;
                if (!skipDefaults || plant.city != null)
                    plant.City = plant.city;
                if (!skipDefaults || plant.editedAt != 0L)
                    plant.EditedAt = plant.editedAt;
                if (!skipDefaults || plant.createdAt != 0L)
                    plant.CreatedAt = plant.createdAt;
                if (!skipDefaults || plant.deletedAt != 0L)
                    plant.DeletedAt = plant.deletedAt;
                if (!skipDefaults || plant.mixes != null)
                {
                    // Holds the unmanaged list, then clears the cache so Mixes below returns the
                    // managed list rather than the List being iterated.
                    var unmanagedMixes = plant.mixes;
                    plant.mixes = null;
                    // A full copy replaces the stored list; with skipDefaults the incoming mixes
                    // are appended to what is already stored.
                    if (!skipDefaults)
                        plant.Mixes.Clear();
                    if (unmanagedMixes != null)
                    {
                        foreach (var mix in unmanagedMixes)
                        {
                            // Each mix is added to the realm, honouring update, before being
                            // linked into the managed list.
                            plant.Realm.Add(mix, update);
                            plant.Mixes.Add(mix);
                        }
                    }
                }
            }

            /// <summary>
            /// Reports UUID as the primary key and always succeeds.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                value = ((Plant)instance).UUID;
                return true;
            }
        }

    }
}
