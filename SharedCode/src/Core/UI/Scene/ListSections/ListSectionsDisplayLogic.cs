/*
 * Presenter contract for the section list: an observable collection of displayed sections,
 * separate list and button visibility toggles, and a more menu built from a title and image menu
 * items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListSections
{
    public interface ListSectionsDisplayLogic : IPresenter
	{
		ObservableCollection<DisplayedSection> AllItems { get; set; }

        void SetListVisable(bool v);
        void SetIsButtonVisible(bool v);
        void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems);
    }
}
