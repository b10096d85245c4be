/*
 * Presenter contract for the mix list. It holds a refreshing flag, an observable collection of
 * displayed mixes, filter form fields, list visibility, a more menu built from image menu items,
 * and an editable flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListSRMixes
{
    public interface ListSRMixesDisplayLogic : IPresenter
    {
        bool IsRefreshing { get; set; }
		ObservableCollection<DisplayedConcreteMix> AllItems { get; set; }

        FilterFormFields FilterFormFields { get; set; }
        void SetListVisable(bool v);
        void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems);
        Boolean IsEditable { get; set; }
    }
}
