/*
 * Builds the outgoing sync payload from local entities and keeps only those marked for sending.
 * Projects are dropped when their SyncStatus is ALREADY_SYNC_ALL. Mixes and thresholds are sent
 * only when marked PUSH, and mixes only in the SmartSenor app. Each kept entity is wrapped in a
 * response type whose base always writes the uuid and fills the remaining fields only for PUSH or
 * PUSH_ALL. Nullable fields and fields left at their default are left out of the JSON, so an
 * entity that is not pushed comes out as little more than its uuid.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Core.DAL.JsonModel
{
    public class SyncResponse
    {
        /// <summary>
        /// Null for apps other than SmartSenor, so the "mixes" key is omitted from the JSON.
        /// </summary>
        [JsonProperty("mixes", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public IList<SyncResponseMix> Mixes { get; set; }

        [JsonProperty("thresholds")]
        public IList<SyncResponseThreshold> Thresholds { get; set; } = new List<SyncResponseThreshold>();

        [JsonProperty("projects")]
        public IList<SyncResponseProject> Projects { get; set; } = new List<SyncResponseProject>();

        public SyncResponse(IList<Project> responseProjects, IList<ConcreteMix> responseMixes, IList<ParameterThreshold> responseThresholds)
        {
            if (GlobalValues.App == AppType.SmartSenor)
            {
                Mixes = new List<SyncResponseMix>();
            }

            // First filter: projects already marked ALREADY_SYNC_ALL are removed before they are
            // wrapped.
            responseProjects = responseProjects?.Where(project => project.SyncStatus != SyncStatusType.ALREADY_SYNC_ALL)?.ToList();
            if (responseProjects != null && responseProjects.Any())
            {
                foreach (Project project in responseProjects)
                {
                    var syncProject = new SyncResponseProject(project);

                    // Second check on the wrapped object: a project whose SyncResponseProject
                    // reports ALREADY_SYNC_ALL is also skipped.
                    if (syncProject.Sync_status == (int)SyncStatusType.ALREADY_SYNC_ALL)
                    {
                        continue;
                    }
                    Projects.Add(syncProject);
                }
            }

            if (GlobalValues.App == AppType.SmartSenor)
            {
                // Only mixes with status PUSH are sent, so a PUSH_ALL mix is not included here.
                responseMixes = responseMixes?.Where(mix => mix.SyncStatus == SyncStatusType.PUSH)?.ToList();
                if (responseMixes != null && responseMixes.Any())
                {
                    foreach (ConcreteMix mix in responseMixes)
                    {
                        Mixes.Add(new SyncResponseMix(mix));
                    }
                }
            }

            // Thresholds follow the same rule as mixes but for every app: only PUSH entries are
            // kept.
            responseThresholds = responseThresholds?.Where(threshold => threshold.SyncStatus == SyncStatusType.PUSH)?.ToList();
            if (responseThresholds != null && responseThresholds.Any())
            {
                foreach (ParameterThreshold threshold in responseThresholds)
                {
                    Thresholds.Add(new SyncResponseThreshold(threshold));
                }
            }
        }
    }

    /// <summary>
    /// Base for all response entities. UUID is always set, and the other fields stay null or false
    /// unless the status is PUSH or PUSH_ALL.
    /// </summary>
    public class SyncResponseEntityBase<T> where T : IEntity
    {
        [JsonProperty("uuid")]
        public string UUID { get; set; }

        [JsonProperty("edited_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Int64? editedAt { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public  string Name { get; private set; }

        /// <summary>
        /// With DefaultValue(false) and DefaultValueHandling.Ignore, "is_deleted" is written only
        /// when it is true.
        /// </summary>
        [JsonProperty("is_deleted", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool IsDeleted { get; private set; }

        [JsonProperty("created_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public  Int64? CreatedAt { get; private set; }

        [JsonProperty("deleted_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Int64? DeletedAt { get; private set; }

        public SyncResponseEntityBase(T entity, SyncStatusType syncStatus)
        {
            UUID = entity.UUID;
            // Any status other than PUSH or PUSH_ALL leaves the entity's content unset, so only
            // the uuid identifies it.
            if (syncStatus == SyncStatusType.PUSH || syncStatus == SyncStatusType.PUSH_ALL)
            {
                Name = entity.Name;
                editedAt = entity.EditedAt;
                IsDeleted = entity.IsDeleted;
                CreatedAt = entity.CreatedAt;
                DeletedAt = entity.DeletedAt;
            }
        }
    }
    public class SyncResponseMix : SyncResponseEntityBase<ConcreteMix>
    {
        [JsonProperty("method", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Method { get; set; }

        [JsonProperty("a", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Double? A { get; set; }

        [JsonProperty("b", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Double? B { get; set; }

        [JsonProperty("datum", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Double? Datum { get; set; }

        [JsonProperty("t", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Double? T { get; set; }

        [JsonProperty("q", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public Double? Q { get; set; }

        /// <summary>
        /// Stays 0 unless the mix is PUSH, and it is always written because it has no ignore
        /// handling.
        /// </summary>
        [JsonProperty("sync_status")]
        public int Sync_status { get; private set; }

        [JsonProperty("producer", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Producer { get; set; }

        [JsonProperty("plant", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Plant { get; set; }

        [JsonProperty("country", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Country { get; set; }

        [JsonProperty("state", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string State { get; set; }

        [JsonProperty("city", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string City { get; set; }

        [JsonProperty("note", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Note { get; set; }

        /// <summary>
        /// Starts as "[]", which differs from the declared default null, so it is written unless
        /// something sets it to null.
        /// </summary>
        [JsonProperty("calibrations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public string CalibrationsString { get; set; } = "[]";

        /// <summary>
        /// Written only when false, because true matches the declared default and is ignored.
        /// </summary>
        [JsonProperty("is_demo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool IsDemo { get; private set; } = true;

        /// <summary>
        /// The base receives the mix's own SyncStatus, so PUSH_ALL fills the base fields while the
        /// mix-specific fields below stay unset.
        /// </summary>
        public SyncResponseMix(ConcreteMix entity) : base(entity, entity.SyncStatus)
        {
            if (entity.SyncStatus == SyncStatusType.PUSH)
            {
                // Copies the mix's primitive fields onto this object through VersusTool, for PUSH
                // only.
                VersusTool<ConcreteMix, SyncResponseMix>.CopyPrimitiveFields(entity, this);
                Sync_status = (int)entity.SyncStatus;
            }
        }
    }
}
