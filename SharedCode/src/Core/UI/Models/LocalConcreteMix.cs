/*
 * Models a concrete mix whose maturity coefficients (A, B, Datum, T, Q) and calibration points are
 * stored in metric units, MPa and Celsius, and are converted in place to and from the app's unit
 * setting. Localize turns stored values into display units and Delocalize turns them back. Both
 * overwrite the properties, so calls must alternate: under Imperial, calling Localize twice
 * converts twice. Calibration pairs persist in CalibrationsString as a JSON array of [maturity,
 * strength] pairs, which is parsed into Calibrations when the object is built or localized and
 * rewritten when it is delocalized. Adding or removing a calibration refits A and B by logarithmic
 * regression over metric copies of the points, then converts the result to display units.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Core.UI.Models
{
    public class LocalConcreteMix : IConcreteMix, IEntity, INotifyPropertyChanged, IEntityWithImage
    {
        #region Members

        /// <summary>
        /// Each new instance gets a fresh GUID string unless it is assigned afterwards.
        /// </summary>
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        /// <summary>
        /// Encodes the maturity method: "b" is EA, null or empty is None, and any other value,
        /// including the default "a", is TTF.
        /// </summary>
        public string Method { get; set; } = "a";

        public string CompanyUUID { get; set; } = "";
        public bool IsDeleted { get; set; }
        public long CreatedAt { set; get; }
        public long EditedAt { set; get; }
        public long DeletedAt { get; set; }


        #region  Constructor
        public LocalConcreteMix()
        {
            // Property initializers run before this body, so CalibrationsString is still "[]" here
            // and the list is reset to a single empty placeholder row.
            LocalizeCalibrations();
        }
        #endregion
        /// <summary>
        /// Value of calibration
        /// </summary>
        public string CalibrationsString { get; set; } = "[]";
        /// <summary>
        /// Maturity for calibration
        /// </summary>
        public List<LocalConcreteMixCalibration> Calibrations { set; get; } = new List<LocalConcreteMixCalibration>();

        /// <summary>
        /// Coefficient A for predict strength base on maturity
        /// </summary>
        public double? A { get; set; }
        /// <summary>
        /// Coefficient B for predict base on maturity
        /// </summary>
        public double? B { get; set; }
        /// <summary>
        /// Datum Temperature for maturity calculation
        /// </summary>
        public double? Datum { get; set; }
        /// <summary>
        /// Coefficient T for predict strength base on maturity
        /// </summary>
        public double? T { get; set; }
        /// <summary>
        /// Activaion Time for maturity calculation
        /// </summary>
        public double? Q { get; set; }


        public bool IsDemo { get; set; }


        public string ImageLink { get; set; }

        public LocalImage Image { get; set; }

        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }

        /// <summary>
        /// mix note
        /// </summary>
        public string Note { get; set; }

        public string Plant { get; set; }
        public string Producer { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Method

        /// <summary>
        /// Compares mix content only: UUID, timestamps, IsDemo, the image, Method and the
        /// Calibrations list are not compared. Calibrations take part only through
        /// CalibrationsString, which reflects the list after the last Delocalize or as loaded.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null) return false;
            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a base instance.
            if (GetType() != obj.GetType()) return false;
            var other = (LocalConcreteMix)obj;
            return VersusTool<string, string>.Equals(Name, other.Name)
                && VersusTool<string, string>.Equals(CalibrationsString, other.CalibrationsString)
                && VersusTool<double?, double?>.Equals(Datum, other.Datum)
                && VersusTool<double?, double?>.Equals(T, other.T)
                && VersusTool<double?, double?>.Equals(Q, other.Q)
                && VersusTool<double?, double?>.Equals(A, other.A)
                && VersusTool<double?, double?>.Equals(B, other.B)
                && VersusTool<string, string>.Equals(Producer, other.Producer)
                && VersusTool<string, string>.Equals(Plant, other.Plant)
                && VersusTool<string, string>.Equals(Country, other.Country)
                && VersusTool<string, string>.Equals(State, other.State)
                && VersusTool<string, string>.Equals(City, other.City)
                && VersusTool<string, string>.Equals(Note, other.Note);
        }

        /// <summary>
        /// type of maturity formula
        /// </summary>
        public MethodType MethodType
        {
            get
            {
                // Mirrors the Method encoding: only the exact string "b" maps to EA, and every
                // other non-empty code falls through to TTF.
                if (string.IsNullOrEmpty(Method)) return MethodType.None;
                if (Method.Equals("b")) return MethodType.EA;
                return MethodType.TTF;
            }
            set
            {
                // None stores null, which MethodName then reports as not defined.
                if (value == MethodType.None) Method = null;
                else if (value == MethodType.EA) Method = "b";
                else Method = "a";
            }
        }

        /// <summary>
        /// name of maturity formula
        /// </summary>
        public string MethodName
        {
            get
            {
                if (string.IsNullOrEmpty(Method)) return StringService.GetLocalizedString("not_defined");
                if (Method.Equals("b")) return StringService.GetLocalizedString("new_mix_ea_title");
                return StringService.GetLocalizedString("new_mix_ttf_title");
            }
        }

        public string LastUpdateString
        {
            get
            {
                // The localized prefix and the time-difference text for EditedAt are joined with
                // no separator added here.
                return StringService.GetLocalizedString("all_lastupdated") + DateTimeTool.GetTimeDifferenceString(EditedAt);
            }
        }

        /// <summary>
        /// A is localized before B because the TTF conversion of A reads B, which must still be in
        /// MPa at that point. Calibrations come last and are rebuilt from CalibrationsString.
        /// </summary>
        public void Localize()
        {
            LocalizeA();
            LocalizeB();
            LocalizeT();
            LocalizeDatum();
            LocalizeCalibrations();
        }

        /// <summary>
        /// Calibrations are encoded first. A is then delocalized before B because the TTF
        /// conversion of A needs B still in Imperial form, matching the order in Localize.
        /// </summary>
        public void Delocalize()
        {
            DelocalizeCalibrations();
            DelocalizeA();
            DelocalizeB();
            DelocalizeT();
            DelocalizeDatum();
        }

        /// <summary>
        /// convert a to local unit
        /// </summary>
        private void LocalizeA()
        {
            // A missing or NaN value in either coefficient forces A to NaN under both unit
            // systems, so a valid A paired with a null B also becomes NaN.
            if (A == null || B == null || double.IsNaN((double)A) || double.IsNaN((double)B))
            {
                A = double.NaN;
                return;
            }

            double valueA = (double)A;
            double valueB = (double)B;
            // Under SI, A is left as stored.
            if (AppSettingValues.GetUnit() == UnitType.Imperial)
            {
                if (MethodType == MethodType.TTF)
                {
                    // Under TTF, the converted A depends on B. Under EA, A is scaled like a plain
                    // stress value.
                    A = Equation.ConvertAMpaToApsi(valueA, valueB);
                }
                else
                {
                    A = Equation.ConvertMpaToPsi(valueA);
                }
            }
        }

        /// <summary>
        /// convert a back to default mpa 
        /// </summary>
        private void DelocalizeA()
        {
            // A NaN value is not filtered here and goes through the conversion as it is.
            if (A == null) return;
            double valueA = (double)A;
            if (AppSettingValues.GetUnit() == UnitType.Imperial)
            {
                if (MethodType == MethodType.TTF)
                {
                    // Under TTF with no B, A is left unchanged.
                    if (B != null)
                    {
                        A = Equation.ConvertApsiToAMPa(valueA, (double)B);
                    }
                }
                else
                {
                    A = Equation.ConvertPsiToMpa(valueA);
                }
            }
        }

        /// <summary>
        /// convert b to local unit 
        /// </summary>
        private void LocalizeB()
        {
            // A null B becomes NaN, so after Localize a mix without B holds NaN instead of null.
            if (B == null || double.IsNaN((double)B))
            {
                B = double.NaN;
                return;
            }
            if (AppSettingValues.GetUnit() == UnitType.Imperial)
            {
                if (B != null) B = Equation.ConvertBMPatoBpsi((double)B);
            }
        }

        /// <summary>
        /// convert b back to default MPa  
        /// </summary>
        private void DelocalizeB()
        {
            // Under SI, or when B is null, nothing changes.
            if (B == null || AppSettingValues.GetUnit() == UnitType.SI) return;
            B = Equation.ConvertBpsitoBMPa((double)B);
        }

        public void LocalizeT()
        {
            if (AppSettingValues.GetUnit() == UnitType.SI)
            {
                // Under SI, T is reassigned to its own value, so no conversion happens.
                T = (T == null) ? (double?)null : (double)T;
            }
            else
            {
                // T is converted as an absolute temperature. Datum below uses the same conversion.
                if (T != null) T = Equation.ConvertCelsiusToFahrenheit((double)T);
            }
        }

        public void DelocalizeT()
        {
            // Null or SI leaves T as it is. Otherwise T goes from Fahrenheit back to Celsius.
            if (T == null || AppSettingValues.GetUnit() == UnitType.SI) return;
            T = Equation.ConvertFahrenheitToCelsius((double)T);

        }

        public void LocalizeDatum()
        {
            if (AppSettingValues.GetUnit() == UnitType.SI)
            {
                // Under SI, Datum is reassigned unchanged, as with T.
                Datum = (Datum == null) ? (double?)null : (double)Datum;
            }
            else
            {
                if (Datum != null) Datum = Equation.ConvertCelsiusToFahrenheit((double)Datum);
            }
        }

        public void DelocalizeDatum()
        {
            if (Datum == null || AppSettingValues.GetUnit() == UnitType.SI) return;
            Datum = Equation.ConvertFahrenheitToCelsius((double)Datum);

        }

        /// <summary>
        /// Content for iaString
        /// </summary>
        public string AString
        {
            get
            {
                // A null A gives null, while NaN or infinity gives the text of NaN. TString and
                // DatumString return null in those cases.
                if (A == null) return null;
                var tmp = (double)A;
                if (double.IsNaN(tmp) || double.IsInfinity(tmp)) return double.NaN.ToString();
                return ((double)A).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Content for biString
        /// </summary>
        public string BString
        {
            get
            {
                if (B == null) return null;
                var tmp = (double)B;
                if (double.IsNaN(tmp) || double.IsInfinity(tmp)) return double.NaN.ToString();
                return ((double)B).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Content for tiString
        /// </summary>
        public string TString
        {
            get
            {
                // Non-finite values are hidden as null, so a T of NaN shows as empty.
                if (T == null || double.IsNaN((double)T) || double.IsInfinity((double)T)) return null;
                return ((double)T).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Content for qString
        /// </summary>
        public string QString
        {
            get
            {
                // Q is never converted by Localize or Delocalize, and NaN is not filtered here, so
                // it prints as the current culture's NaN text.
                if (Q == null) return null;

                return ((double)Q).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Content for datumString
        /// </summary>
        public string DatumString
        {
            get
            {
                if (Datum == null || double.IsNaN((double)Datum) || double.IsInfinity((double)Datum)) return null;
                return ((double)Datum).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Sync nse to var a and b
        /// </summary>
        public void CalculateAB()
        {
            //Dont use viewmodel when calculating = avoid to changing nse value
            var tempCalibration = Calibrations;
            // Works on copies so that delocalizing does not change the displayed rows. Mix is set
            // to this so each copy can read MethodType when converting maturity.
            tempCalibration = tempCalibration.Select(
                x=> new LocalConcreteMixCalibration { Strength = x.Strength, Maturity = x.Maturity, Mix = this }).ToList();

            // de-localize all calibration value first
            tempCalibration.ForEach(x => x.Delocalize());

            var maturities = new List<double>();
            var strengths = new List<double>();

            foreach (var calibration in tempCalibration)
            {
                // Rows missing either value are skipped, including the empty placeholder row.
                if (calibration.Strength == null || calibration.Maturity == null) continue;
                strengths.Add((double)calibration.Strength);
                maturities.Add((double)calibration.Maturity);
            }

            // With no complete pair, A and B are not refitted and stay in the display unit.
            if (strengths.Any())
            {
                // The regression runs on metric values. The first result is stored as A and the
                // second as B, and both are then converted to display units, A before B.
                var result = Equation.CalculateLogarithmicRegression(maturities.ToArray(), strengths.ToArray());
                A = result[0]; B = result[1];

                LocalizeA();
                LocalizeB();
            }
        }

        public void Add(LocalConcreteMixCalibration newCalibration)
        {
            // The list can be null after Delocalize has encoded fewer than two rows, so it is
            // recreated before the new row is appended.
            if (Calibrations == null) Calibrations = new List<LocalConcreteMixCalibration>();
            Calibrations.Add(newCalibration);
            CalculateAB();
        }

        public void Remove(LocalConcreteMixCalibration calibration)
        {
            // A row not found by Contains returns early without refitting A and B.
            if (!Calibrations.Contains(calibration)) return;
            Calibrations.Remove(calibration);
            CalculateAB();
        }

        public void RemoveAllCalibrations()
        {
            if (Calibrations == null) Calibrations = new List<LocalConcreteMixCalibration>();
            else Calibrations.Clear();
            // After the reset the list holds exactly one empty row for the UI to fill. A and B are
            // not refitted here.
            Calibrations.Add(new LocalConcreteMixCalibration { Maturity = null, Strength = null, Mix = this });
        }

        #endregion

        #region Utilities

        /// <summary>
        /// decode calibration from string, de-localize and copy to memory
        /// </summary>
        private void LocalizeCalibrations()
        {
            // Treats empty, the "None" marker written by DelocalizeCalibrations, and an empty JSON
            // array as having no stored pairs.
            if (string.IsNullOrEmpty(CalibrationsString) || (CalibrationsString == "None") || CalibrationsString.Equals("[]"))
            {
                RemoveAllCalibrations();
                return;
            }

            // The parsed value is cast to JArray outside the try block, so JSON that is not an
            // array throws from here.
            var jarray = (JArray)JsonConvert.DeserializeObject(CalibrationsString);

            if (jarray == null || jarray.Count() == 0)
            {
                // A null or empty parse result also leaves only one empty placeholder row.
                Calibrations.Clear();
                Calibrations.Add(new LocalConcreteMixCalibration { Maturity = null, Strength = null, Mix = this });
                return;
            }

            try
            {
                // Each element is read as [maturity, strength]. If an element cannot be read, for
                // example a null entry or a pair that is too short, the exception is swallowed and
                // the previous list stays in place.
                Calibrations = jarray.Select(x => new LocalConcreteMixCalibration
                {
                    Maturity = (double)x[0],
                    Strength = (double)x[1],
                    Mix = this,
                }
                ).ToList();
                // Stored pairs are metric, so each row is converted to display units after
                // parsing.
                Calibrations.ForEach(x => x.Localize());
            }
            catch
            {
            }
        }

        /// <summary>
        /// encode calibration, localize and copy to string
        /// </summary>
        private void DelocalizeCalibrations()
        {
            // With fewer than two rows, which includes the lone placeholder, the string becomes
            // "None" and the list becomes null until Add or LocalizeCalibrations creates it again.
            if (Calibrations.Count < 2)
            {
                CalibrationsString = "None";
                Calibrations = null;
                return;
            }

            // Copies are delocalized so the live rows keep their display units.
            var tempCalibration = Calibrations;
            tempCalibration = tempCalibration.Select(
                x => new LocalConcreteMixCalibration { Strength = x.Strength, Maturity = x.Maturity, Mix = this }).ToList();
            tempCalibration.ForEach(x => x.Delocalize());

            var tarray = new List<List<double>>();

            foreach (var c in tempCalibration)
            {
                // Incomplete rows are dropped. Under SI, rows (10, 20), (empty, empty), (30, 40)
                // encode as [[10.0,20.0],[30.0,40.0]].
                if (c.Maturity == null || c.Strength == null) continue;

                tarray.Add(new List<double> { (double)c.Maturity, (double)c.Strength });
            }

            // This string, not the list, is what Equals compares and what LocalizeCalibrations
            // reads back.
            CalibrationsString = JsonConvert.SerializeObject(tarray);
        }

        #endregion
    }
}
