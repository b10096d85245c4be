/*
 * Builds the sync payload for a section and its sensors. SyncResponseSection copies the section's
 * primitive fields when its status is PUSH or PUSH_ALL. It then wraps in a SyncResponseSensor each
 * sensor whose edit or data status is PUSH; under PUSH_ALL it first sets every sensor's
 * Sync_status to Data 1, Edit 1. SyncResponseSensor splits its work by those two statuses: the
 * edit status decides whether descriptive fields are copied, and the data status decides whether
 * readings go out. A section that isn't pushed and has no sensors to send ends with Sync_status 5.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Newtonsoft.Json;

namespace Core.DAL.JsonModel
{
    public class SyncResponseSection : SyncResponseEntityBase<Section>
    {
        [JsonProperty("comment", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Comment { get; set; }

        [JsonProperty("image_link", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string ImageLink { get; set; }

        [JsonProperty("floorplan_image", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string FloorPlanImage { get; set; }

        [JsonProperty("data_updated_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public long? DataUpdatedAt { get; set; }
        [JsonProperty("sensors")] public IList<SyncResponseSensor> Sensors { get; set; } = new List<SyncResponseSensor>();
        /// <summary>
        /// Stays 0 for an ALREADY_SYNC_ALL section, since the constructor returns before setting
        /// it.
        /// </summary>
        [JsonProperty("sync_status")] public int Sync_status { get; set; }

        public SyncResponseSection(Section entity) : base(entity, entity.SyncStatus)
        {
            switch (entity.SyncStatus)
            {
                // Returns at once, leaving Sync_status 0 and Sensors empty; the project
                // constructor already filters such sections out.
                case SyncStatusType.ALREADY_SYNC_ALL:
                    return;
                case SyncStatusType.PUSH:
                case SyncStatusType.PUSH_ALL:
                    // As in the project payload, the child list type is added to
                    // GTConstant.IgnoreProperties before the field copy.
                    GTConstant.IgnoreProperties.Add(typeof(IList<SyncResponseSensor>));
                    VersusTool<Section, SyncResponseSection>.CopyPrimitiveFields(entity, this);
                    break;
            }

            Sync_status = (int) entity.SyncStatus;
            var sensors = entity.Sensors?.ToList();
            // An empty sensor list returns before the final check, so the section keeps its own
            // status rather than 5.
            if (sensors?.Count == 0)
            {
                return;
            }

            foreach (var sensor in sensors)
            {
                if (entity.SyncStatus == SyncStatusType.PUSH_ALL)
                {
                    // This changes the sensor entity itself, not just the payload, before the
                    // check below reads SyncEditStatus and SyncDataStatus.
                    sensor.Sync_status = new SyncStatus {Data = 1, Edit = 1};
                }
                // A sensor goes out if either its edit status or its data status is PUSH; a sensor
                // with neither is skipped.
                if (sensor.SyncEditStatus == SyncStatusType.PUSH
                    || sensor.SyncDataStatus == SyncStatusType.PUSH)
                {
                    Sensors.Add(new SyncResponseSensor(sensor));
                }
            }

            if (Sensors.Count == 0 && entity.SyncStatus != SyncStatusType.PUSH
                                   && entity.SyncStatus != SyncStatusType.PUSH_ALL)
            {
                // Status 5 is the value the project constructor checks to leave this section out.
                Sync_status = 5;
            }
        }
    }
    #region Sensor

    /// <summary>
    /// The base class is given the sensor's edit status, not its data status.
    /// </summary>
    public class SyncResponseSensor : SyncResponseEntityBase<Sensor>
    {
        [JsonProperty("mac_address", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string MacAddress { get; set; }

        [JsonProperty("created_by", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string CreatedBy { get; set; }

        [JsonProperty("data_updated_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public long? DataUpdatedAt { get; set; }

        [JsonProperty("start_time_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public long? StartTimeAt { get; set; }

        [JsonProperty("pouring_time_at_timestamp", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public long? PouringTimeAt { get; set; }

        [JsonProperty("log_interval", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public int? LogInterval { get; set; }

        [JsonProperty("comment", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Comment { get; set; }

        [JsonProperty("password", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string Password { get; set; }

        [JsonProperty("image_link", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string ImageLink { get; set; }

        /// <summary>
        /// No NullValueHandling here, so both inheritance flags are always written, as "1" when
        /// never set.
        /// </summary>
        [JsonProperty("temperature_threshold_inheritance")]
        [System.ComponentModel.DefaultValue("1")]
        public string Threshold_Inheritance { get; set; } = "1";

        [JsonProperty("threshold_uuid", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string ThresholdUUID { get; set; }

        [JsonProperty("mix_inheritance")]
        [System.ComponentModel.DefaultValue("1")]
        public string Mix_Inheritance { get; set; } = "1";

        [JsonProperty("mix_uuid", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string MixUUID { get; set; }

        [JsonProperty("firmware_version", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string FirmwareVersion { get; set; }

        [JsonProperty("model_number", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string ModelNumber { get; set; }

        [JsonProperty("hardware_version", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string HardwareVersion { get; set; }

        /// <summary>
        /// NullValueHandling has no effect on these non-nullable members, so floorplan_show,
        /// floorplan_x and floorplan_y are always written, as false and 0 when unset.
        /// </summary>
        [JsonProperty("floorplan_show", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool IsSensorInFloorPlan { get; set; }

        [JsonProperty("floorplan_x", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(0)]
        public int X { get; set; }

        [JsonProperty("floorplan_y", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(0)]
        public int Y { get; set; }

        /// <summary>
        /// Assigned the entity's own SyncStatus object by reference, since SyncStatus is a class.
        /// </summary>
        [JsonProperty("sync_status")]
        public SyncStatus Sync_status { get; set; }

        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public IList<float> TemperaturesData { get; set; }

        [JsonProperty("data_humidity", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public IList<float> HumiditiesData { get; set; }

        /// <summary>
        /// Non-nullable, so debug_batterylevel is always written.
        /// </summary>
        [JsonProperty("debug_batterylevel", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(0)]
        public float BatteryLevel { get; set; }

        [JsonProperty("debug_build_date", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string DebugBuildDate { get; set; }

        [JsonProperty("debug_reset_count", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public int? DebugResetCount { get; set; }

        [JsonProperty("debug_reset_cause", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public int? DebugResetCause { get; set; }

        [JsonProperty("debug_error_cause", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public int? DebugErrorCause { get; set; }

        [JsonProperty("cable_name", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string CableName { get; set; }

        [JsonProperty("body_name", NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string BodyName { get; set; }

        public SyncResponseSensor(Sensor entity) : base(entity, entity.SyncEditStatus)
        {
            Sync_status = entity.Sync_status;
            if (entity.SyncEditStatus == SyncStatusType.PUSH)
            {
                VersusTool<Sensor, SyncResponseSensor>.CopyPrimitiveFields(entity, this);
                // Without a firmware version, log_interval is set to null and so dropped from the
                // payload.
                if (string.IsNullOrEmpty(FirmwareVersion))
                {
                    LogInterval = null;
                }

                // The linked threshold's UUID is put in only when the flag is the string "0"; a
                // missing threshold gives null, which is then omitted.
                if (entity.Threshold_Inheritance.Equals(0.ToString()))
                {
                    ThresholdUUID = entity.Threshold?.UUID;
                }

                // The mix follows the same rule: with the flag "0", the linked mix's UUID is sent.
                if (entity.Mix_Inheritance.Equals(0.ToString()))
                {
                    MixUUID = entity.Mix?.UUID;
                }
            }

            // Readings and their timestamps come from the entity only when the data status is
            // PUSH.
            if (entity.SyncDataStatus == SyncStatusType.PUSH)
            {
                StartTimeAt = entity.StartTimeAt;
                DataUpdatedAt = entity.DataUpdatedAt;
                TemperaturesData = entity.TemperaturesData;
                HumiditiesData = entity.HumiditiesData;
            }
            else
            {
                // Otherwise any readings set by the field copy are cleared, so data, data_humidity
                // and data_updated_at_timestamp are omitted; StartTimeAt is left as it is.
                TemperaturesData = null;
                HumiditiesData = null;
                DataUpdatedAt = null;
            }
        }
    }

    #endregion
}
