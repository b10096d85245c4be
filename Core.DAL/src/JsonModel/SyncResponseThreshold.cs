/*
 * Builds the upload payload for a parameter threshold; only a PUSH threshold gets its primitive
 * fields copied and its Sync_status set, and any other status leaves this class's properties at
 * their defaults.
 */
using System.ComponentModel;
using Core.DAL.DBModel;
using Core.Utility;
using Newtonsoft.Json;

namespace Core.DAL.JsonModel
{
    public class SyncResponseThreshold : SyncResponseEntityBase<ParameterThreshold>
    {
        /// <summary>
        /// NullValueHandling.Include writes an unset limit as an explicit JSON null rather than
        /// dropping the key, and the other limits work the same way.
        /// </summary>
        [JsonProperty("temp_limit_upper", NullValueHandling = NullValueHandling.Include)]
        [DefaultValue(null)]
        public double? TempLimitUpper { get; set; }

        [JsonProperty("temp_limit_lower", NullValueHandling = NullValueHandling.Include)]
        [DefaultValue(null)]
        public double? TempLimitLower { get; set; }

        [JsonProperty("strength_limit", NullValueHandling = NullValueHandling.Include)]
        [DefaultValue(null)]
        public double? StrengthLimit { get; set; }

        [JsonProperty("maturity_limit", NullValueHandling = NullValueHandling.Include)]
        [DefaultValue(null)]
        public double? MaturityLimit { get; set; }

        /// <summary>
        /// With no DefaultValue attribute, the default is null, so a null target is omitted but 0
        /// is still written; the same holds for expected days and hours.
        /// </summary>
        [JsonProperty("target_strength_percent", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? TargetStrengthPercent { get; set; }

        [JsonProperty("expected_days", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? ExpectedDays { get; set; }

        [JsonProperty("expected_hours", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? ExpectedHours { get; set; }

        [JsonProperty("humidity_limit_lower", NullValueHandling = NullValueHandling.Include)]
        [DefaultValue(null)]
        public double? HumidityLimitLower { get; set; }

        /// <summary>
        /// is_demo is written only when false.
        /// </summary>
        [JsonProperty("is_demo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool IsDemo { get; private set; } = true;

        [JsonProperty("sync_status")] public int Sync_status { get; private set; }

        public SyncResponseThreshold(ParameterThreshold entity) : base(entity, entity.SyncStatus)
        {
            // For any status other than PUSH, Sync_status stays 0 and IsDemo stays true, so
            // is_demo is omitted.
            if (entity.SyncStatus != SyncStatusType.PUSH)
            {
                return;
            }

            VersusTool<ParameterThreshold, SyncResponseThreshold>.CopyPrimitiveFields(entity, this);
            Sync_status = (int) entity.SyncStatus;
        }
    }
}
