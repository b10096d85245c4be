/*
 * Declares the contracts for a project-selection scene. The presenter exposes the displayed
 * projects, filter form fields and list visibility. The interactor searches, changes the selection
 * and clears the list. The data store carries the selected project UUIDs between scenes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Realms;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SelectProjects
{
    // MARK: - Presenter's Interface
    public interface SelectProjectsDisplayLogic : SharedCode.UI.Models.IPresenter
    {
        ObservableCollectionFast<DisplayedProject> AllItems { get; set; }
        void SetListVisible(bool v);

        FilterFormFields FilterFormField { get; set; }
    }

    // MARK: - Interactor's Interface
    public interface SelectProjectsBusinessLogic : SharedCode.UI.Models.IListInteractor
    {
        SelectProjectsRoutingLogic Router { get; set; }
        SelectProjectsDisplayLogic Presenter { get; set; }

        void Search();
        /// <summary>
        /// Returns a plain ObservableCollection, a different type from the presenter's AllItems,
        /// built from a list of project UUID strings.
        /// </summary>
        ObservableCollection<DisplayedProject> MatchProjectsToSelect(List<string> projectUUIDList);
        /// <summary>
        /// One method serves both directions of a selection change; the isAdding flag picks which.
        /// </summary>
        void SelectedProject(DisplayedProject selectedProject, bool isAdding);
        void ClearProjectList();
    }

    // MARK: - Data Passing
    public interface SelectProjectsDataPassing
    {
        SelectProjectsDataStore DataStore { get; set; }
    }

    // MARK: - Data Passing
    public interface SelectProjectsDataStore
    {
        List<string> ProjectUUIDList { get; set; }
    }
}
