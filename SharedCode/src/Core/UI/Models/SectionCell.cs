/*
 * Shows a section as a list row with its last update, a read-state icon and a menu icon. The row
 * is hidden when its project is archived.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.Models
{
    public class SectionCell : ImpEntityCellBase<Section>
    {
        public SectionCell()
        {

        }

        public override void SetValues()
        {
           
            base.SetValues();
            
            Subtitle = DBEntity.LastUpdateString;
           
            // A section with no project counts as non-demo, so it gets the notify icon whenever it
            // is unread.
            if (DBEntity.Project?.IsDemo != true && !DBEntity.IsRead)
            {
                LeftImage = ResourceManager.GetIconOfSectionNotify();
            }
            else
            {
                LeftImage = ResourceManager.GetIconOfSection();
            } 
            
            RightImage = ResourceManager.GetIconOf3dotMenu();
            // Without a project, IsVisible keeps its previous value.
            if (DBEntity.Project != null)
            {
                IsVisible = !DBEntity.Project.IsArchived;
            }
            AspectRatio = Aspect.AspectFill;
        }

    }
}
