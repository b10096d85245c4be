/*
 * Declares a cell for concrete mix calibrations, with no members beyond its base class.
 */
using Core.DAL.DBModel;
using Core.Utility;

namespace Core.UI.Models
{
    public class MaturityStrengthCell : ImpEntityCellBaseRightImageCell<ConcreteMixCalibration>
    {
        public MaturityStrengthCell()
        {
        }
    }
}
