/*
 * Shows a producer as a checkable list row with a plain title and no subtitle. IsChecked swaps the
 * right-hand checkbox icon and raises a change notification for bindings.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Xamarin.Forms;

namespace Core.UI.Models
{
    public class ProducerCell : ImpEntityCellBase<Producer>
    {
        public ProducerCell()
        {
                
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

        public override void SetValues()
        {
            base.SetValues();


            // A null name falls back to an empty title. These three assignments run after
            // base.SetValues, so they override any values the base set.
            Title = DBEntity.Name ?? "";
            Attributes = FontAttributes.None;
            IsSubTitleAvailable = false;
        }
    }
}
