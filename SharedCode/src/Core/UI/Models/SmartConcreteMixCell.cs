/*
 * Shows a concrete mix as a list row with its last update and a menu icon.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Xamarin.Forms;

namespace Core.UI.Models
{
    public class SmartConcreteMixCell : ImpEntityCellBase<ConcreteMix>
    {
        public SmartConcreteMixCell()
        {

        }

        public override void SetValues()
        {
            base.SetValues();

            Subtitle = DBEntity.LastUpdateString;

            // Mixes with a method type set get the icon variant for true, and MethodType.None gets
            // the variant for false.
            if (DBEntity.MethodType == MethodType.None)
            {
                LeftImage = ResourceManager.GetIconOfMix(false);
            }
            else
            {
                LeftImage = ResourceManager.GetIconOfMix(true);
            }

            AspectRatio = Aspect.AspectFill;
            RightImage = ResourceManager.GetIconOf3dotMenu();
        }
    }
}
