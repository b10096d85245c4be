/*
 * Builds the upload payload for one project and its sections. A PUSH or PUSH_ALL project also gets
 * its primitive fields copied onto this object. The constructor then walks the project's sections,
 * pushing a PUSH_ALL status down onto each before wrapping it in a SyncResponseSection, and keeps
 * only those whose response status is not 5. Because the status is pushed down, the sections'
 * SyncStatus on the entity itself changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Newtonsoft.Json;

namespace Core.DAL.JsonModel
{
    public class SyncResponseProject : SyncResponseEntityBase<Project>
    {
        [JsonProperty("position_latitude", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public float? PositionLat { get; private set; }

        [JsonProperty("position_longitude", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public float? PositionLong { get; private set; }

        [JsonProperty("location_address", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string LocationAddress { get; private set; }

        [JsonProperty("is_readonly", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// With DefaultValueHandling.Ignore and a default of true, is_archived is written only when
        /// false; is_demo below works the same way.
        /// </summary>
        [JsonProperty("is_archived", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool IsArchived { get; private set; } = true;

        [JsonProperty("archive_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public long? ArchivedAt { get; private set; }

        [JsonProperty("is_demo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool IsDemo { get; private set; } = true;

        [JsonProperty("data_updated_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public long? DataUpdatedAt { get; private set; }

        [JsonProperty("places_id", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string PlacesID { get; private set; }

        [JsonProperty("sections")] public IList<SyncResponseSection> Sections { get; set; } = new List<SyncResponseSection>();
        /// <summary>
        /// Set from the project's SyncStatus, and may be replaced by 5 at the end of the
        /// constructor.
        /// </summary>
        [JsonProperty("sync_status")] public int Sync_status { get; private set; }

        public SyncResponseProject(Project entity) : base(entity, entity.SyncStatus)
        {
            switch (entity.SyncStatus)
            {
                case SyncStatusType.PUSH:
                case SyncStatusType.PUSH_ALL:
                    // Adds the section list type to GTConstant.IgnoreProperties before the field
                    // copy runs.
                    GTConstant.IgnoreProperties.Add(typeof(IList<SyncResponseSection>));
                    VersusTool<Project, SyncResponseProject>.CopyPrimitiveFields(entity, this);
                    break;
            }

            Sync_status = (int) entity.SyncStatus;
            var sections = entity.Sections?.Where(section => section.SyncStatus != SyncStatusType.ALREADY_SYNC_ALL)
                .ToList();
            // An empty filtered list returns here, before the final check, so Sync_status keeps
            // the project's own status.
            if (sections?.Count == 0)
            {
                return;
            }

            foreach (var section in sections)
            {
                // The section entity itself is set to PUSH_ALL, so its constructor copies its
                // fields and marks all its sensors.
                if (entity.SyncStatus == SyncStatusType.PUSH_ALL)
                {
                    section.SyncStatus = SyncStatusType.PUSH_ALL;
                }

                if (section.SyncStatus == SyncStatusType.ALREADY_SYNC_ALL)
                {
                    continue;
                }

                var responseSection = new SyncResponseSection(section);
                // A section with nothing to send comes back with status 5 and is left out.
                if (responseSection.Sync_status == 5)
                {
                    continue;
                }

                Sections.Add(responseSection);
            }

            // A project that isn't itself being pushed and ends with no sections gets 5, the same
            // value sections use to drop out.
            if (Sections.Count == 0 && entity.SyncStatus != SyncStatusType.PUSH
                                    && entity.SyncStatus != SyncStatusType.PUSH_ALL)
            {
                Sync_status = 5;
            }
        }
    }
}
