using Core.DAL.DBModel;
using Core.Utility;

namespace Core.UI.Models
{
    /// <summary>
    /// Row with a title and a tappable image on the right (the three-dot menu); no left image.
    /// </summary>
    public class ImpEntityCellBaseRightImageCell<T> : ImpEntityCellBase<T> where T : class, IEntity
    {
        public override void SetValues()
        {
            base.SetValues();
            IsSubTitleAvailable = false;
            LeftImage = null;
            RightImage = ResourceManager.GetIconOf3dotMenu();
            IsVisible = true;
        }
    }
}
