/*
 * Presenter contract for the project list. It holds a fast observable item collection and a
 * grouped view of the same item type keyed by string. It also covers an awaitable refresh, a more
 * menu from image menu items, separate visibility toggles for the project and client lists, the
 * active tab index, and separate filter fields for projects and clients.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.UI.Scene.ListSections;
using Core.Utility;
using Core.Utility.Custom;
using Newtonsoft.Json;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.ListProjects
{
    public interface ListProjectsDisplayLogic : IPresenter
	{
		ObservableCollectionFast<DisplayedProject> AllItems { get; set; }

	    IEnumerable<IGrouping<string, DisplayedProject>> GroupedProjects { get; set; }
	    Task RefreshData();
        void DisplayMoreMenu(string title , IList<ImageMenuItem> menuItems);
        void SetListVisable(bool v);
        void SetClientListVisable(bool v);

        int ActiveTab { get; set; }
        FilterFormFileds ProjectsFilterField { get; set; }
        FilterFormFileds ClientsFilterField { get; set; }
    }
}
