/*
 * Drives the project picker: LoadData reads the active projects from the local database, drops
 * demo projects, filters them by the presenter's search text, sorts them by name and fills the
 * presenter's list, marking each row whose UUID is in ProjectUUIDList. Picks and clears rebuild
 * ProjectUUIDList as a new list, so its setter raises a change for the opener, and then refresh
 * the count on the bottom button. Presenter must be set before LoadData does anything. Search and
 * both refresh methods reload the whole list, and the bottom button only routes back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SharedCode.UI.Utility;

namespace SharedCode.UI.Scene.SelectProjects
{
    /// <summary>
    /// Business logic and data store of the project picker. The opener hands over the UUIDs
    /// already picked and reads them back from ProjectUUIDList, which raises a change on every
    /// pick.
    /// </summary>
    public class SelectProjectsInteractor : ObservableObject, SelectProjectsBusinessLogic, SelectProjectsDataStore
    {
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private List<string> _projectUUIDList = new List<string>();

        public SelectProjectsRoutingLogic Router { get; set; }
        public SelectProjectsDisplayLogic Presenter { get; set; }

        public List<string> ProjectUUIDList
        {
            get => _projectUUIDList;
            set
            {
                // Null becomes an empty list, so the other methods can read Count and Contains
                // without checks.
                _projectUUIDList = value ?? new List<string>();
                OnPropertyChanged(nameof(ProjectUUIDList));
            }
        }

        /// <summary>
        /// The company's active projects, shown alphabetically and filtered by the search text;
        /// the already picked ones are marked.
        /// </summary>
        public void LoadData()
        {
            if (Presenter == null)
            {
                return;
            }

            // Read anew on every load, so each keystroke queries the database again.
            var searchText = Presenter.FilterFormField?.SearchText;
            // The search text is trimmed and matched as a case-insensitive substring of the name,
            // with a null name counted as empty: " slab " matches "Slab North". Blank text keeps
            // every project.
            var projects = (_dbwork.GetActiveProjects() ?? Enumerable.Empty<Project>())
                .Where(p => !p.IsDemo)
                .Where(p => string.IsNullOrWhiteSpace(searchText) || (p.Name ?? string.Empty).IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Cleared first because DisplayItems adds to the collection it is given.
            Presenter.AllItems.Clear();
            DataListHelper<Project, DisplayedProject>.DisplayItems(projects, Presenter.AllItems);

            foreach (var item in Presenter.AllItems)
            {
                // The marks come from ProjectUUIDList, so a pick survives a search that hides the
                // row and then shows it again.
                item.IsSelected = ProjectUUIDList.Contains(item.DBEntity.UUID);
            }

            // False shows the empty view instead of the list.
            Presenter.SetListVisible(Presenter.AllItems.Count > 0);
        }

        public void Search()
        {
            LoadData();
        }

        public ObservableCollection<DisplayedProject> MatchProjectsToSelect(List<string> projectUUIDList)
        {
            var matches = new ObservableCollection<DisplayedProject>();
            // Returns only rows that are currently in AllItems, so projects hidden by the search
            // are not matched; the order follows the displayed list.
            if (projectUUIDList == null || projectUUIDList.Count == 0 || Presenter == null)
            {
                return matches;
            }

            foreach (var item in Presenter.AllItems.Where(i => projectUUIDList.Contains(i.DBEntity.UUID)))
            {
                matches.Add(item);
            }
            return matches;
        }

        public void SelectedProject(DisplayedProject selectedProject, bool isAdding)
        {
            if (selectedProject?.DBEntity == null)
            {
                return;
            }

            // Works on a copy. Removing first and then adding keeps each UUID at most once:
            // toggling A on in [A, B] gives [B, A], and toggling it off gives [B]. Assigning the
            // new list raises the change.
            var uuids = new List<string>(ProjectUUIDList);
            uuids.Remove(selectedProject.DBEntity.UUID);
            if (isAdding)
            {
                uuids.Add(selectedProject.DBEntity.UUID);
            }
            // The row's mark is set directly, because only LoadData refreshes all the marks.
            selectedProject.IsSelected = isAdding;
            ProjectUUIDList = uuids;
            UpdateBottomButton();
        }

        public void ClearProjectList()
        {
            if (Presenter != null)
            {
                foreach (var item in Presenter.AllItems)
                {
                    item.IsSelected = false;
                }
            }
            // A new empty list rather than a cleared one, so the setter raises the change.
            ProjectUUIDList = new List<string>();
            UpdateBottomButton();
        }

        public async Task RefreshDataAsync()
        {
            LoadData();
            await Task.CompletedTask;
        }

        public void RefreshDateUpdate()
        {
            LoadData();
        }

        /// <summary>
        /// The bottom button only confirms; nothing is added here.
        /// </summary>
        public void Add()
        {
            Router?.RouteBack();
        }

        #region IListInteractor
        public void SubscriptDBUpdate()
        {
        }

        public void UnsubscripbDBUpdate()
        {
        }

        public void SubscriptHeartBeat()
        {
        }

        public void UnsubscriptHeartBeat()
        {
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("select_projects_text"), false);
        }

        public void UpdateSubtitle()
        {
            // Without a company name the subtitle is left as it was.
            var company = Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(company))
            {
                Presenter?.DisplaySubtitle(company, false);
            }
        }

        public void UpdateBottomButton()
        {
            // Three picks show the "all_done" text followed by " (3)"; with none the text stands
            // alone. The button stays enabled, so an empty pick can also be confirmed.
            var count = ProjectUUIDList.Count;
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("all_done") + (count > 0 ? " (" + count + ")" : string.Empty));
            Presenter?.SetButtomButtonEnable(true);
        }
        #endregion
    }
}
