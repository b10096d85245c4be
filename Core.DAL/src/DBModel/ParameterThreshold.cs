/*
 * Holds one set of limits (temperature, strength, maturity, humidity), stored in Realm and
 * serialized to JSON with snake_case names, along with sync and timestamp fields. The setters of
 * the Local* properties store temperature and maturity in Celsius and strength in MPa, converting
 * on every get and set according to AppSettingValues.GetUnit(). The *String properties format
 * values for display. Equals compares the name, humidity and those formatted strings, and Copy
 * builds a new instance from the primitive fields.
 */
using Core.DAL.JsonModel;
using Core.Utility;
using Newtonsoft.Json;
using Realms;
using System;
using System.Globalization;

namespace Core.DAL.DBModel
{
    public class ParameterThreshold : RealmObject, IEntity, IEntityWithImage
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string, which JSON deserialization replaces when a
        /// uuid value is present.
        /// </summary>
        [PrimaryKey]
        [MapTo("uuid")]
        [JsonProperty("uuid")]
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        [MapTo("name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        [MapTo("tempLimitUpper")]
        [JsonProperty("temp_limit_upper")]
        public double? TempLimitUpper { get; set; }

        [MapTo("tempLimitLower")]
        [JsonProperty("temp_limit_lower")]
        public double? TempLimitLower { get; set; }

        [MapTo("strengthLimit")]
        [JsonProperty("strength_limit")]
        public double? StrengthLimit { get; set; }

        [MapTo("maturityLimit")]
        [JsonProperty("maturity_limit")]
        public double? MaturityLimit { get; set; }

        [MapTo("isDeleted")]
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }

        [MapTo("isDemo")]
        [JsonProperty("is_demo")]
        public bool IsDemo { get; set; }

        /// <summary>
        /// EditedDateTime treats EditedAt as seconds, so these timestamps are kept in that same
        /// unit.
        /// </summary>
        [MapTo("createdAt")]
        [JsonProperty("created_at_timestamp")]
        public long CreatedAt { get; set; }

        [MapTo("editedAt")]
        [JsonProperty("edited_at_timestamp")]
        public long EditedAt { get; set; }

        [MapTo("deletedAt")]
        [JsonProperty("deleted_at_timestamp")]
        public long DeletedAt { get; set; }

        [MapTo("companyUUID")]
        [JsonProperty("company_uuid")]
        public string CompanyUUID { get; set; } = "";

        [MapTo("humidityLimitLower")]
        [JsonProperty("humidity_limit_lower")]
        public double? HumidityLimitLower { get; set; }

        /// <summary>
        /// Serialized to JSON but marked Ignored for Realm, so it is not persisted and a reloaded
        /// object has the enum default.
        /// </summary>
        [JsonProperty("sync_status")]
        [Ignored]
        public SyncStatusType SyncStatus { get; set; }

        [JsonIgnore]
        [Ignored]
        public string HumidityLimitLowerString
        {
            get
            {
                // Null, NaN and infinity all show as "n/a". F0 with the invariant culture gives a
                // whole number, e.g. 45.6 becomes "46".
                if (HumidityLimitLower == null || double.IsNaN(HumidityLimitLower.Value) || double.IsInfinity(HumidityLimitLower.Value))
                    return "n/a";
                else
                    return HumidityLimitLower.Value.ToString("F0", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public DateTime EditedDateTime => DateTimeTool.RevertDateTimeFromSecond(EditedAt);

        public override bool Equals(object obj)
        {
            if ((object)this == obj) return true;
            if (obj == null) return false;
            if (GetType() != obj.GetType()) return false;
            ParameterThreshold other = (ParameterThreshold)obj;
            // Temperatures and strength are compared through their one-decimal local strings, so
            // 20.04 and 20.01 count as equal ("20.0"). UUID, maturity, timestamps and flags are
            // not compared.
            return VersusTool<string, string>.Equals(Name, other.Name)
                && Equals(LocalTempLimitLowerString, other.LocalTempLimitLowerString)
                && Equals(LocalTempLimitUpperString, other.LocalTempLimitUpperString)
                && Equals(LocalStrengthLimitString, other.LocalStrengthLimitString)
                && VersusTool<double?, double?>.Equals(HumidityLimitLower, other.HumidityLimitLower);
        }

        [JsonIgnore]
        [Ignored]
        public double? LocalTempLimitUpper
        {
            // Null stays null. Under CELSIUS the stored value is returned as is, and any other
            // unit gets a Celsius-to-Fahrenheit conversion.
            get => TempLimitUpper == null ? null : AppSettingValues.GetUnit() == UnitType.CELSIUS ? (TempLimitUpper) : (Equation.ConvertCelsiusToFahrenheit(TempLimitUpper.Value));
            // The conditional applies to the whole `value == null || unit == CELSIUS` test, so
            // null is stored unconverted and only non-null values entered in another unit are
            // converted back to Celsius.
            set => TempLimitUpper = value == null || AppSettingValues.GetUnit() == UnitType.CELSIUS ? value : Equation.ConvertFahrenheitToCelsius(value.Value);
        }

        [JsonIgnore]
        [Ignored]
        public double? LocalTempLimitLower
        {
            get => TempLimitLower == null ? null : AppSettingValues.GetUnit() == UnitType.CELSIUS ? (TempLimitLower) : (Equation.ConvertCelsiusToFahrenheit(TempLimitLower.Value));
            set => TempLimitLower = value == null || AppSettingValues.GetUnit() == UnitType.CELSIUS ? value : Equation.ConvertFahrenheitToCelsius(value.Value);
        }

        [JsonIgnore]
        [Ignored]
        public string LocalTempLimitLowerString
        {
            get
            {
                // Uses the converted local value, so the text follows the current unit. F1 gives
                // one decimal, e.g. 21.37 becomes "21.4".
                if (LocalTempLimitLower == null || double.IsNaN(LocalTempLimitLower.Value) || double.IsInfinity(LocalTempLimitLower.Value))
                    return "n/a";
                else
                    return LocalTempLimitLower.Value.ToString("F1", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public string LocalTempLimitUpperString
        {
            get
            {
                if (LocalTempLimitUpper == null || double.IsNaN(LocalTempLimitUpper.Value) || double.IsInfinity(LocalTempLimitUpper.Value))
                    return "n/a";
                else
                    return LocalTempLimitUpper.Value.ToString("F1", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public double? LocalStrengthLimit
        {
            // Unlike temperature, strength checks for METRIC: any other unit returns the stored
            // value converted from MPa to psi.
            get => StrengthLimit == null ? null : AppSettingValues.GetUnit() == UnitType.METRIC ? (StrengthLimit) : (Equation.ConvertMpaToPsi(StrengthLimit.Value));
            set => StrengthLimit = value == null || AppSettingValues.GetUnit() == UnitType.METRIC ? value : Equation.ConvertPsiToMpa(value.Value);
        }

        [JsonIgnore]
        [Ignored]
        public string LocalStrengthLimitString
        {
            get
            {
                if (LocalStrengthLimit == null || double.IsNaN(LocalStrengthLimit.Value) || double.IsInfinity(LocalStrengthLimit.Value))
                    return "n/a";
                else
                    return LocalStrengthLimit.Value.ToString("F1", CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        [Ignored]
        public double? LocalMaturityLimit
        {
            // Maturity uses its own conversion pair rather than the plain temperature formulas,
            // keyed on CELSIUS like temperature.
            get => MaturityLimit == null ? null : AppSettingValues.GetUnit() == UnitType.CELSIUS ? (MaturityLimit) : (Equation.ConvertMaturityCelsiusToFahrenheit(MaturityLimit.Value));
            set => MaturityLimit = value == null || AppSettingValues.GetUnit() == UnitType.CELSIUS ? value : Equation.ConvertMaturityFahrenheitToCelsius(value.Value);
        }

        /// <summary>
        /// ImageLink and Image are ignored by both Realm and JSON, so they exist only on the
        /// in-memory object.
        /// </summary>
        [JsonIgnore]
        [Ignored]
        public string ImageLink { get; set; }

        [JsonIgnore]
        [Ignored]
        public LocalImage Image { get; set; }

        public ParameterThreshold Copy()
        {
            // The new object starts with its own GUID. What CopyPrimitiveFields then overwrites
            // decides whether the copy keeps that GUID.
            ParameterThreshold obj = new ParameterThreshold();
            VersusTool<ParameterThreshold, ParameterThreshold>.CopyPrimitiveFields(
                    to: obj,
                    from: this
                );
            return obj;
        }

        /// <summary>
        /// These defaults of 75 and 72 apply only to newly constructed objects and are both
        /// persisted and serialized.
        /// </summary>
        [MapTo("target_strength_percent")]
        [JsonProperty("target_strength_percent")]
        public int? TargetStrengthPercent { get; set; } = 75;

        [MapTo("expected_hours")]
        [JsonProperty("expected_hours")]
        public int? ExpectedHours { get; set; } = 72;

        /// <summary>
        /// The selection flags are stored in Realm but excluded from JSON, so they are never sent
        /// or received with the synced record.
        /// </summary>
        [MapTo("is_strength_selected")]
        [JsonIgnore]
        public bool IsStrengthSelected { get; set; }

        [MapTo("is_temperature_selected")]
        [JsonIgnore]
        public bool IsTemperatureSelected { get; set; }

        [MapTo("is_gradient_selected")]
        [JsonIgnore]
        public bool IsGradientThresholdSelected { get; set; }
    }
}
