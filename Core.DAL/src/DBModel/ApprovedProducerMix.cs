using System.Collections.Generic;
using Core.Utility;
using Newtonsoft.Json;
using Realms;

namespace Core.DAL.DBModel
{
    /// <summary>
    /// Local object for storing producers and their mix uuids
    /// </summary>
    public class ApprovedProducerMix : RealmObject, IEntity
    {
        /// <summary>
        /// Unique identifier of the producer
        /// </summary>
        [PrimaryKey]
        [MapTo("company-uuid")]
        [JsonProperty("company-uuid")]
        public string CompanyUuid { get; set; }
        /// <summary>
        /// Mix uuids for the mixes that are approved
        /// </summary>
        [MapTo("mix-uuids")]
        [JsonProperty("mix-uuids")]
        public IList<string> MixUUIDS { get; }
        /// <summary>
        /// The stored name and the JSON name are different, so the Realm mapping and the JSON key
        /// must be changed separately.
        /// </summary>
        [MapTo("dataUpdatedAt")]
        [JsonProperty("data_updated_at_timestamp")]
        public long DataUpdatedAt { get; set; }
        public string UUID { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public long CreatedAt { get; set; }
        public long EditedAt { get; set; }
        public long DeletedAt { get; set; }

        /// <summary>
        /// Primitive fields are copied by the helper. The mix uuid list is filled item by item
        /// because MixUUIDS has no setter and cannot be assigned.
        /// </summary>
        public ApprovedProducerMix Copy()
        {
            var newAmo = new ApprovedProducerMix();
            VersusTool<ApprovedProducerMix, ApprovedProducerMix>.CopyPrimitiveFields(this, newAmo);
            foreach (string x in this.MixUUIDS)
                newAmo.MixUUIDS.Add(x);
            return newAmo;
        }
    }
}
