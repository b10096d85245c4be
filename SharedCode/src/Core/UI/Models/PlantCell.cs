/*
 * Shows a plant as a checkable list row titled with its city and name. For example, City "Lyon"
 * and Name "North" give "Lyon - North".
 */
using Core.DAL.DBModel;
using Core.Utility;

namespace Core.UI.Models
{
    public class PlantCell : ImpEntityCellBase<Plant>
    {
        public PlantCell()
        {

        }

        public override void SetValues()
        {
            base.SetValues();
            // A null City or Name becomes empty in the concatenation, giving for example " -
            // North".
            Title = DBEntity.City + " - " + DBEntity.Name;
            IsVisible = true;
        }

        #region bindable_properties
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // This uses the producer-list checkbox icons, so plant and producer rows share one
                // check style.
                _isChecked = value;
                if(value)
                {
                    RightImage = ResourceManager.GetIconOfProducerListChecked();
                }
                else{
                    RightImage = ResourceManager.GetIconOfProducerListUnchecked();
                }
                OnPropertyChanged("IsChecked");
            }
        }
        #endregion
    }
}
