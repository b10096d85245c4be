/*
 * Declares the gradient list presenter: an observable collection of displayed gradients, switches
 * for list visibility and editability, and a named more menu of image items.
 */
using SharedCode.UI.Models;
using System.Collections.Generic;
using Core.Utility.Custom;
using System.Collections.ObjectModel;

namespace SharedCode.UI.Scene.ListGradients
{
    public interface ListGradientsDisplayLogic : IPresenter
    {
        void SetListVisible(bool v);
        void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems);
        ObservableCollection<DisplayedGradient> AllItems { get; set; }
        void SetEditable(bool v);
    }
}
