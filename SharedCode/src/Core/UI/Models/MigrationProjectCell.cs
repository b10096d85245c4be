/*
 * Presents a project as a row in a selectable list. SetValues fills the subtitle and icons from
 * the project. IsChecked swaps the right-hand checkbox icon and raises a change notification for
 * bindings. The checked state is held only in this cell, and SetValues applies it again, so
 * refilling a cell never resets its checkbox icon.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Xamarin.Forms;

namespace Core.UI.Models
{
    public class MigrationProjectCell : ImpEntityCellBase<Project>
    {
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
                // The icon is swapped inside the setter, so a bound checkbox updates at once
                // without waiting for SetValues.
                if(value)
                {
                    RightImage = ResourceManager.GetIconOfChecked();
                }
                else
                {
                    RightImage = ResourceManager.GetIconOfUnchecked();
                }
                OnPropertyChanged("IsChecked");
            }
        }

        public MigrationProjectCell()
        {
                 
        }

        public override void SetValues()
        {
            base.SetValues();
            // Archived projects show their archive time, and all others show their last update.
            if(!DBEntity.IsArchived)
            {
                Subtitle = DBEntity.LastUpdateString;
            }
            else
            {
                Subtitle = DBEntity.LastArchiveString;
            }

            LeftImage = ResourceManager.GetIconOfProject();
            if(IsChecked)
            {
                RightImage = ResourceManager.GetIconOfChecked();
            }
            else
            {
                RightImage = ResourceManager.GetIconOfUnchecked();
            }
            AspectRatio = Aspect.AspectFit;
            IsVisible = true;
        }
        
    }
}
