using System.Globalization;
using System.Threading;

namespace Core.UI.Models
{
    /// <summary>
    /// One calibration point (maturity, strength) of a mix being edited. The two texts are typed
    /// in the row; each accepted edit is written to the point and announced as a "DBEntity"
    /// change, which makes the mix page refit A and B. The binding also hands back the text it
    /// has just shown, which changes nothing.
    /// </summary>
    public class ConcreteMixCalibrationCell : ImpEntityCellBaseRightImageCell<LocalConcreteMixCalibration>
    {
        public ConcreteMixCalibrationCell()
        {
        }

        public string MaturityText
        {
            get { return DBEntity?.MaturityString; }
            set
            {
                if (DBEntity == null || value == MaturityText)
                {
                    return;
                }
                DBEntity.Maturity = Parse(value);
                OnPropertyChanged(nameof(MaturityText));
                OnPropertyChanged(nameof(DBEntity));
            }
        }

        public string StrengthText
        {
            get { return DBEntity?.StrengthString; }
            set
            {
                if (DBEntity == null || value == StrengthText)
                {
                    return;
                }
                DBEntity.Strength = Parse(value);
                OnPropertyChanged(nameof(StrengthText));
                OnPropertyChanged(nameof(DBEntity));
            }
        }

        /// <summary>
        /// Reads a number in the current culture; an empty or unreadable text clears the value.
        /// </summary>
        private static double? Parse(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, Thread.CurrentThread.CurrentCulture, out double value))
            {
                return value;
            }
            return null;
        }

        public override void SetValues()
        {
            base.SetValues();
            OnPropertyChanged(nameof(MaturityText));
            OnPropertyChanged(nameof(StrengthText));
        }
    }
}
