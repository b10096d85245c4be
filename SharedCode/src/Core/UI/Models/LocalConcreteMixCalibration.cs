using Core.DAL.DBModel;
using Core.Utility;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Core.UI.Models
{
    /// <summary>
    /// One maturity and strength pair. Its conversions depend on the owning mix's method, so Mix
    /// must be set before Localize or Delocalize.
    /// </summary>
    public class LocalConcreteMixCalibration : IEntity, INotifyPropertyChanged
    {
        #region Member
        public double? Strength { get; set; }
        public double? Maturity { get; set; }
        public LocalConcreteMix Mix { get; set; }


        public string UUID { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public long CreatedAt { set; get; }
        public long EditedAt { set; get; }
        public long DeletedAt { get; set; }

        #endregion

        #region method

        /// <summary>
        /// Maturity calculation method type - borrow from main mix model
        /// </summary>
        public MethodType Method
        {
            // This throws if Mix is null.
            get { return Mix.MethodType; }
        }

        public void Localize()
        {
            LocalizeStrength();
            LocalizeMaturity();
        }

        public void Delocalize()
        {
            DelocalizeStrength();
            DelocalizeMaturity();
        }

        public void LocalizeStrength()
        {
            if (Strength != null && AppSettingValues.GetUnit() == UnitType.Imperial)
            {
                // A null Strength is skipped, so placeholder rows pass through.
                Strength = Equation.ConvertMpaToPsi((double)Strength);
            }
        }

        public void LocalizeMaturity()
        {
            //maturity time has no unit conversion
            if (Maturity != null && AppSettingValues.GetUnit() == UnitType.Imperial && Method == MethodType.TTF)
            {
                // Only TTF maturity depends on the temperature scale, so it is converted. Under
                // other methods maturity is the same in both systems.
                Maturity = Equation.ConvertMaturityCelsiusToFahrenheit((double)Maturity);
            }
        }

        /// <summary>
        /// convert strength back to Mpa 
        /// </summary>
        public void DelocalizeStrength()
        {
            // As in LocalizeStrength, a null value is skipped, so placeholder rows pass through.
            if (Strength != null && AppSettingValues.GetUnit() == UnitType.Imperial)
            {
                Strength = Equation.ConvertPsiToMpa((double)Strength);
            }
        }


        public void DelocalizeMaturity()
        {
            if (Maturity != null && AppSettingValues.GetUnit() == UnitType.Imperial && Method == MethodType.TTF)
            {
                Maturity = Equation.ConvertMaturityFahrenheitToCelsius((double)Maturity);
            }
        }


        /// <summary>
        /// Content for strengthString
        /// </summary>
        public string StrengthString
        {
            get
            {
                if (Strength == null) return null;
                // "F2" rounds to two decimals in the current culture, for example 1234.567 gives
                // "1234.57", or "1234,57" in comma-decimal cultures.
                return ((double)Strength).ToString("F2", Thread.CurrentThread.CurrentCulture);
            }
        }

        /// <summary>
        /// Content for maturityString
        /// </summary>
        public string MaturityString
        {
            get
            {
                if (Maturity == null) return null;
                return ((double)Maturity).ToString("F2", Thread.CurrentThread.CurrentCulture);
            }
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
