/*
 * Builds the JSON body of a project, mix and threshold sync request, and holds the type that reads
 * its reply. Each entity is reduced to its uuid and edit timestamp. Nested children are sorted by
 * UUID and folded into a short hash: sensors into their section's hash, sections into the
 * project's, mixes into the plant's, and plants into the producer's. Any change to a child's
 * timestamps therefore changes every hash above it, so both sides can compare whole subtrees by
 * one value. The work runs in the constructors, from the top object down to the leaves.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Extentions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Core.DAL.JsonModel
{
    public class SyncRequest
    {
        /// <summary>
        /// Left null unless the app is SmartSenor, so the NullValueHandling.Ignore setting drops
        /// the "mixes" key entirely for other apps.
        /// </summary>
        [JsonProperty("mixes", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public IList<SyncRequestMix> Mixes { get; set; }

        [JsonProperty("thresholds")]
        public IList<SyncRequestThreshold> Thresholds { get; set; } = new List<SyncRequestThreshold>();

        [JsonProperty("projects")]
        public IList<SyncRequestProject> Projects { get; set; } = new List<SyncRequestProject>();

        /// <summary>
        /// Null or empty input lists just leave the matching collection empty. Mixes passed in by
        /// any app other than SmartSenor are ignored.
        /// </summary>
        public SyncRequest(IList<Project> requestProjects, IList<ConcreteMix> requestMixes, IList<ParameterThreshold> requestThresholds)
        {

            if (GlobalValues.App == AppType.SmartSenor)
            {
                Mixes = new List<SyncRequestMix>();
            }

            if (requestProjects != null && requestProjects.Count > 0)
            {
                foreach (Project project in requestProjects)
                {
                    SyncRequestProject syncProject = new SyncRequestProject(project);

                    Projects.Add(syncProject);
                }
            }

            // Checked again here because Mixes is still null for other apps, and adding to it
            // would throw.
            if (GlobalValues.App == AppType.SmartSenor)
            {
                if (requestMixes != null && requestMixes.Count > 0)
                {
                    foreach (ConcreteMix mix in requestMixes)
                    {
                        Mixes.Add(new SyncRequestMix(mix));
                    }
                }
            }

            if (requestThresholds != null && requestThresholds.Count > 0)
            {
                foreach (ParameterThreshold threshold in requestThresholds)
                {
                    Thresholds.Add(new SyncRequestThreshold(threshold));
                }
            }
        }
    }

    /// <summary>
    /// Common base for every request entity. It sends only identity and last edit time, and the
    /// entity's content is never sent. A null entity throws in the constructor, because UUID is
    /// read from it straight away.
    /// </summary>
    public class SyncRequestEntityBase<T> where T : IEntity
    {
        [JsonProperty("uuid")]
        public string UUID { get; set; }

        [JsonProperty("edited_at_timestamp")]
        public Int64 editedAt { get; set; }

        public SyncRequestEntityBase(T entity)
        {
            UUID = entity.UUID;
            editedAt = entity.EditedAt;
        }
    }
    public class SyncRequestMix : SyncRequestEntityBase<IConcreteMix>
    {
        public SyncRequestMix(IConcreteMix entity) : base(entity)
        {
        }
    }
    /// <summary>
    /// Collects a plant's mixes. The Plants property holds mixes and is written as "mixes".
    /// </summary>
    public class SyncRequestPlant : SyncRequestEntityBase<Plant>
    {
        [JsonProperty("mixes")]
        public IList<SyncRequestMix> Plants { get; set; } = new List<SyncRequestMix>();

        [JsonProperty("mixes_hash")]
        public string MixesHash { get; private set; }

        public SyncRequestPlant(Plant entity) : base(entity)
        {
            // Sorting by UUID makes the hash independent of the order the mixes are stored in.
            // Null Mixes gives a null list and a count of 0.
            var mixes = entity.Mixes?.OrderBy(mix => mix.UUID).ToList();

            var countMixes = mixes?.Count ?? 0;

            var mixesStringBuilder = new List<string>();
            if (countMixes > 0)
            {

                foreach (var mix in mixes)
                {
                    Plants.Add(new SyncRequestMix(mix));

                    // A mix adds only its EditedAt, with no UUID. For mixes edited at 100 and 250,
                    // the joined string is "100.250".
                    mixesStringBuilder.Add(string.Format("{0}", mix.EditedAt));
                }
            }

            // The joined string is hashed through the MD5 extension, and only its first 7
            // characters are kept below.
            MixesHash = mixesStringBuilder?.Join(".")?.MD5();

            // If the hash is null or shorter than 7 characters, a debug line is logged and the
            // value is kept as it is rather than cut.
            if (MixesHash == null || MixesHash.Length < 7)
            {
                Logger.Debug("MixesHash:imposiblecase");
                return;
            }

            MixesHash = MixesHash.Substring(0, 7);
        }
    }

    /// <summary>
    /// Same scheme one level up: each plant's own mix hash is folded into the producer's hash.
    /// </summary>
    public class SyncRequestProducer : SyncRequestEntityBase<Producer>
    {
        [JsonProperty("plants")]
        public IList<SyncRequestPlant> Plants { get; set; } = new List<SyncRequestPlant>();

        [JsonProperty("plants_hash")]
        public string PlantsHash { get; private set; }

        public SyncRequestProducer(Producer entity) : base(entity)
        {
            var plants = entity.Plants?.OrderBy(plant => plant.UUID).ToList();

            var countPlants = plants?.Count ?? 0;

            var plantsStringBuilder = new List<string>();
            if (countPlants > 0)
            {

                foreach (var plant in plants)
                {
                    var syncPlant = new SyncRequestPlant(plant);
                    Plants.Add(syncPlant);

                    // Each part is "MixesHash-EditedAt", for example "a1b2c3d-500", so a mix edit
                    // changes this plant's part even when the plant's own EditedAt does not
                    // change.
                    plantsStringBuilder.Add(string.Format("{0}-{1}", syncPlant.MixesHash, plant.EditedAt));
                }
            }

            PlantsHash = plantsStringBuilder?.Join(".")?.MD5();

            if (PlantsHash == null || PlantsHash.Length < 7)
            {
                Logger.Debug("PlantsHash:imposiblecase");
                return;
            }

            PlantsHash = PlantsHash.Substring(0, 7);
        }
    }

    public class SyncRequestProject : SyncRequestEntityBase<Project>
    {
        [JsonProperty("sections")]
        public IList<SyncRequestSection> Sections { get; set; } = new List<SyncRequestSection>();

        [JsonProperty("sections_hash")]
        public string SectionsHash { get; private set; }

        /// <summary>
        /// The project's hash is built from its sections, sorted by UUID, in the same way as the
        /// producer's.
        /// </summary>
        public SyncRequestProject(Project entity) : base(entity)
        {
            var sections = entity.Sections?.OrderBy(section => section.UUID).ToList();

            var countSections = sections?.Count ?? 0;

            var sectionsStringBuilder = new List<string>();
            if (countSections > 0)
            {

                foreach (var section in sections)
                {
                    var syncSection = new SyncRequestSection(section);
                    Sections.Add(syncSection);

                    // Each part is "SensorsHash-EditedAt", so a change to any sensor's timestamps
                    // reaches the project hash through its section.
                    sectionsStringBuilder.Add(string.Format("{0}-{1}", syncSection.SensorsHash, section.EditedAt));
                }
            }

            SectionsHash = sectionsStringBuilder.Join(".").MD5();

            if (SectionsHash == null || SectionsHash.Length < 7)
            {
                Logger.Debug("SectionsHash:imposiblecase");
                return;
            }

            SectionsHash = SectionsHash.Substring(0, 7);
        }
    }

    /// <summary>
    /// Reply to a SyncRequest. Its diff lists are read back as full entities rather than as the
    /// reduced request types.
    /// </summary>
    public class SyncRequestResult
    {
        [JsonProperty("projects_diff")]
        public IList<Project> ProjectsDiff { get; set; }

        [JsonProperty("thresholds_diff")]
        public IList<ParameterThreshold> ThresholdsDiff { get; set; }

        [JsonProperty("mixes_diff")]
        public IList<ConcreteMix> MixesDiff { get; set; }

        [JsonProperty("approved_mixes")]
        public IList<ConcreteMix> ApprovedMixes { get; set; }

        /// <summary>
        /// Read from the reply's "more" field.
        /// </summary>
        [JsonProperty("more")]
        public bool HasMore { get; set; }
    }

    public class SyncRequestSection : SyncRequestEntityBase<Section>
    {
        [JsonProperty("sensors")]
        public IList<SyncRequestSensor> Sensors { get; set; } = new List<SyncRequestSensor>();

        [JsonProperty("sensors_hash")]
        public string SensorsHash { get; private set; }

        /// <summary>
        /// Lowest hash level. Each sensor adds both its edit time and its data-update time, so new
        /// readings alone change the hash.
        /// </summary>
        public SyncRequestSection(Section entity) : base(entity)
        {
            var sensors = entity.Sensors?.OrderBy(sensor => sensor.UUID).ToList();

            var countSensors = sensors?.Count ?? 0;

            var sensorsStringBuilder = new List<string>();

            if (countSensors > 0)
            {

                foreach (var sensor in sensors)
                {
                    Sensors.Add(new SyncRequestSensor(sensor));

                    // For a sensor with EditedAt 100 and DataUpdatedAt 200 the part is "100-200",
                    // and two sensors give "100-200.150-300" before hashing.
                    sensorsStringBuilder.Add(string.Format("{0}-{1}", sensor.EditedAt, sensor.DataUpdatedAt));
                }
            }

            SensorsHash = sensorsStringBuilder?.Join(".").MD5();

            if (SensorsHash == null || SensorsHash.Length < 7)
            {
                Logger.Debug("SensorsHash:imposiblecase");
                return;
            }

            SensorsHash = SensorsHash.Substring(0, 7);
        }
    }
    
    /// <summary>
    /// Adds DataUpdatedAt to the base fields, so the reply side sees the same data timestamp that
    /// went into the section hash.
    /// </summary>
    public class SyncRequestSensor : SyncRequestEntityBase<Sensor>
    {
        [JsonProperty("data_updated_at_timestamp")]
        public Int64 dataUpdatedAt { get; set; }

        public SyncRequestSensor(Sensor entity) : base(entity)
        {
            dataUpdatedAt = entity.DataUpdatedAt;
        }
    }

    /// <summary>
    /// Sends only the base uuid and edited_at_timestamp.
    /// </summary>
    public class SyncRequestThreshold : SyncRequestEntityBase<ParameterThreshold>
    {
        public SyncRequestThreshold(ParameterThreshold entity) : base(entity)
        {
        }

    }
}
