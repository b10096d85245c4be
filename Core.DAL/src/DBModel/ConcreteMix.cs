/*
 * Represents a concrete mix as a Realm-persisted object that is also serialized to JSON, with each
 * stored property mapped to a Realm column and a JSON key. Raw stored values such as Method and
 * CalibrationsString are exposed through Ignored, computed properties that turn them into an enum,
 * a localized label and a list of calibration points. Only the MethodType setter writes back into
 * a stored field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms;

namespace Core.DAL.DBModel
{
    [Preserve(AllMembers = true)]
    public class ConcreteMix : RealmObject, IConcreteMix, IEntity, IEntityWithImage
    {
        /// <summary>
        /// Excluded from the Realm schema but still serialized as sync_status, so it lives only in
        /// memory and in JSON payloads.
        /// </summary>
        [Ignored]
        [JsonProperty("sync_status")]
        public SyncStatusType SyncStatus { set; get; }

        /// <summary>
        /// Each new instance gets a fresh GUID string as its primary key; deserialized or assigned
        /// values replace it.
        /// </summary>
        [PrimaryKey]
        [MapTo("uuid")]
        [JsonProperty("uuid")]
        public string UUID { set; get; } = Guid.NewGuid().ToString();

        [MapTo("name")]
        [JsonProperty("name")]
        public string Name { set; get; }

        [MapTo("method")]
        [JsonProperty("method")]
        public string Method { set; get; }

        [Ignored]
        [JsonIgnore]
        public MethodType MethodType
        {
            // None clears Method to null, EA stores "b", and every other value stores "a", so all
            // non-EA values collapse to the same code.
            set
            {
                if (value == MethodType.None)
                {
                    Method = null;
                }
                else
                {
                    if (value == MethodType.EA)
                    {
                        Method = "b";
                    }
                    else
                    {
                        Method = "a";
                    }
                }
            }
            // Reverse mapping: null or empty reads as None, exactly "b" reads as EA, and any other
            // string, not only "a", reads as TTF.
            get
            {
                if (string.IsNullOrEmpty(Method))
                {
                    return MethodType.None;
                }

                if (Method.Equals("b"))
                {
                    return MethodType.EA;
                }

                return MethodType.TTF;
            }
        }

        [Ignored]
        [JsonIgnore]
        public string MethodName
        {
            // Applies the same tests as the MethodType getter so the label matches the enum; each
            // branch looks up a localization key.
            get
            {
                if (string.IsNullOrEmpty(Method))
                {
                    return StringService.GetLocalizedString("not_defined");
                }

                if (Method.Equals("b"))
                {
                    return StringService.GetLocalizedString("new_mix_ea_title");
                }

                return StringService.GetLocalizedString("new_mix_ttf_title");
            }
        }

        [MapTo("a")]
        [JsonProperty("a")]
        public double? A { set; get; }

        [MapTo("b")]
        [JsonProperty("b")]
        public double? B { set; get; }

        [MapTo("datum")]
        [JsonProperty("datum")]
        public double? Datum { set; get; }

        [MapTo("t")]
        [JsonProperty("t")]
        public double? T { set; get; }

        [MapTo("q")]
        [JsonProperty("q")]
        public double? Q { set; get; }

        [MapTo("isDeleted")]
        [JsonProperty("is_deleted")]
        public bool IsDeleted { set; get; }

        [MapTo("editedAt")]
        [JsonProperty("edited_at_timestamp")]
        public long EditedAt { set; get; }

        [MapTo("createdAt")]
        [JsonProperty("created_at_timestamp")]
        public long CreatedAt { set; get; }

        [MapTo("deletedAt")]
        [JsonProperty("deleted_at_timestamp")]
        public long DeletedAt { set; get; }

        [MapTo("isDemo")]
        [JsonProperty("is_demo")]
        public bool IsDemo { set; get; }

        [MapTo("country")]
        [JsonProperty("country")]
        public string Country { set; get; }

        [MapTo("state")]
        [JsonProperty("state")]
        public string State { set; get; }

        [MapTo("city")]
        [JsonProperty("city")]
        public string City { set; get; }

        [MapTo("note")]
        [JsonProperty("note")]
        public string Note { set; get; }

        [MapTo("plant")]
        [JsonProperty("plant")]
        public string Plant { set; get; }

        [MapTo("producer")]
        [JsonProperty("producer")]
        public string Producer { set; get; }

        [MapTo("isActive")]
        [JsonProperty("is_active")]
        public bool IsActive { set; get; } = true;

        [MapTo("companyUUID")]
        [JsonProperty("company_uuid")]
        public string CompanyUUID { set; get; } = "";

        /// <summary>
        /// Holds calibration points as JSON text, which the Calibrations property parses.
        /// </summary>
        [MapTo("calibrations")]
        [JsonProperty("calibrations")]
        public string CalibrationsString { set; get; }

        [Ignored]
        [JsonIgnore]
        public List<ConcreteMixCalibration> Calibrations
        {
            // Parses CalibrationsString into a new list on every access; each element is an array
            // whose first item is maturity and second strength, so "[[1,5.5],[7,20]]" gives two
            // calibrations, (1, 5.5) and (7, 20), each pointing back at this mix.
            get
            {
                try
                {
                    // Empty, "None" and "[]" mean no calibrations and return null rather than an
                    // empty list.
                    if (string.IsNullOrEmpty(CalibrationsString) || CalibrationsString == "None" || CalibrationsString.Equals("[]"))
                    {
                        return null;
                    }

                    // JSON that is not an array, such as an object, or an empty array also gives
                    // null.
                    if (!(JsonConvert.DeserializeObject(CalibrationsString) is JArray jArray) || jArray.Count() == 0)
                    {
                        return null;
                    }

                    return jArray.Select(x => new ConcreteMixCalibration()
                    {
                        Maturity = (double)(x[0]),
                        Strength = (double)(x[1]),
                        Mix = this
                    }).ToList();
                }
                catch (Exception)
                {
                    // Any parse or cast failure, such as an element with fewer than two numbers,
                    // yields null instead of throwing.
                    return null;
                }
            }
        }

        /// <summary>
        /// EditedAt is converted through a seconds-based helper.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public DateTime EditedDateTime => DateTimeTool.RevertDateTimeFromSecond(EditedAt);

        [Ignored]
        [JsonIgnore]
        public string LastUpdateString => StringService.GetLocalizedString("all_lastupdated") + DateTimeTool.GetTimeDifferenceString(EditedAt);

        /// <summary>
        /// True only when there are no calibration points and A is null or NaN; Calibrations is
        /// parsed afresh for each of its two reads here.
        /// </summary>
        [Ignored]
        [JsonIgnore]
        public bool IsWithoutCalibration => (Calibrations == null || Calibrations.Count == 0) && (A == null || double.IsNaN((double)A));

        /// <summary>
        /// Builds a new instance, which starts with its own generated UUID, and delegates copying
        /// of field values to VersusTool.
        /// </summary>
        public ConcreteMix Copy()
        {
            var temp = new ConcreteMix();

            VersusTool<ConcreteMix, ConcreteMix>.CopyPrimitiveFields(this, temp);

            return temp;
        }

        [Ignored]
        [JsonIgnore]
        public string ImageLink { get; set; }

        [Ignored]
        [JsonIgnore]
        public LocalImage Image { get; set; }

        /// <summary>
        /// Returns Name, which may be null.
        /// </summary>
        public override string ToString() => Name;
    }
}
