/*
 * Declares the threshold list presenter: an observable collection of displayed thresholds, list
 * visibility and editability switches, a named more menu and the filter form fields.
 */
using System.Collections.Generic;
using SharedCode.UI.Models;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using System.Collections.ObjectModel;

namespace SharedCode.UI.Scene.ListThresholds
{ 
    public interface ListThresholdsDisplayLogic : IPresenter
    {
        void SetListVisable(bool v);
        void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems);
        ObservableCollection<DisplayedThreshold> AllItems { get; set; }
        void SetEditable(bool v);
        FilterFormFields FilterFormFields { get; set; }
    }
}
