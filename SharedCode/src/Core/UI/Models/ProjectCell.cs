/*
 * Shows a project as a list row with a timestamp subtitle, a project icon and a three-dot menu
 * icon.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.Models
{
    public class ProjectCell : ImpEntityCellBase<Project>
    {
        public ProjectCell()
        {
                
        }

        public override void SetValues()
        {
            
            base.SetValues();

            // Archived projects show their archive time instead of their last update.
            if(DBEntity.IsArchived)
            {
                Subtitle = DBEntity.LastArchiveString;
            }
            else
            {
                Subtitle = DBEntity.LastUpdateString;
            }
  
            // Unread projects that are not demos get the notify icon. Demo projects never get it,
            // even when unread.
            if(!DBEntity.IsDemo && !DBEntity.IsRead)

            {
                LeftImage = ResourceManager.GetIconOfProjectNotify();
            }
            else
            {
                LeftImage = ResourceManager.GetIconOfProject();
            }
            
            RightImage = ResourceManager.GetIconOf3dotMenu();
            AspectRatio = Aspect.AspectFill;

            IsVisible = true;
        }

    }
}
