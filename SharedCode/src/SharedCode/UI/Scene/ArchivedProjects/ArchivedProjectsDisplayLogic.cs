/*
 * Presenter contract for the archived project list. It holds a fast observable collection of
 * archived project rows and the filter form fields, both typed from ArchivedProjectsModel. It also
 * offers an awaitable refresh, a more menu from a title and image menu items, and list visibility.
 */
using System.Collections.Generic;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCore.UI.Scene.ArchivedProjects;
using System.Threading.Tasks;

namespace SharedCode.UI.Scene.ArchivedProjects
{
    public interface ArchivedProjectsDisplayLogic : IPresenter
    {
        ObservableCollectionFast<ArchivedProjectsModel.DisplayedProject> AllItems { get; set; }

        Task RefreshData();
        void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems);
        void SetListVisable(bool v);

        ArchivedProjectsModel.FilterFormFileds FilterFormFileds { get; set; }
    }
}
