/*
 * Binding context of the project picker: it holds the displayed rows, the search field and the
 * list-or-empty visibility, and forwards search, clear, toggle and the bottom button to the
 * interactor. The constructor wires the interactor to the router and to itself, hooks up the
 * search field, and then fills the title, subtitle, button text and list in that order, so the
 * page shows data as soon as it binds.
 */
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SelectProjects
{
    /// <summary>
    /// Binding context of the project picker. The router carries the interactor as its data
    /// store.
    /// </summary>
    public class SelectProjectsPresenter : PresenterBase, SelectProjectsDisplayLogic
    {
        /// <summary>
        /// Filled in place by the interactor's LoadData rather than replaced.
        /// </summary>
        private ObservableCollectionFast<DisplayedProject> _allItems = new ObservableCollectionFast<DisplayedProject>();
        private FilterFormFields _filterFormField = new FilterFormFields();
        private bool _isListVisible;

        public SelectProjectsDataPassing DataPassing { get; set; }
        public SelectProjectsRoutingLogic Router { get; set; }
        public SelectProjectsBusinessLogic Interactor { get; set; }

        public SelectProjectsPresenter(SelectProjectsDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = dataPassing as SelectProjectsRoutingLogic;
            // The data store must implement SelectProjectsBusinessLogic, or the next line throws.
            Interactor = dataPassing.DataStore as SelectProjectsBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;
            // Typing in the search box filters the list at once.
            _filterFormField.PropertyChanged += (sender, e) => Interactor?.Search();

            // LoadData runs last because it reads FilterFormField and writes AllItems through this
            // presenter, so both must already exist.
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
            Interactor.LoadData();
        }

        public ObservableCollectionFast<DisplayedProject> AllItems
        {
            get => _allItems;
            set
            {
                _allItems = value;
                OnPropertyChanged(nameof(AllItems));
            }
        }

        /// <summary>
        /// The search handler is attached only to the field object created with the presenter; an
        /// object assigned through this setter is not watched.
        /// </summary>
        public FilterFormFields FilterFormField
        {
            get => _filterFormField;
            set
            {
                _filterFormField = value;
                OnPropertyChanged(nameof(FilterFormField));
            }
        }

        public bool IsListVisible
        {
            get => _isListVisible;
            set
            {
                SetProperty(ref _isListVisible, value);
                // IsEmptyVisible is derived from this value, so its change is raised by hand.
                OnPropertyChanged(nameof(IsEmptyVisible));
            }
        }

        public bool IsEmptyVisible => !IsListVisible;

        public void SetListVisible(bool v)
        {
            IsListVisible = v;
        }

        /// <summary>
        /// A new Command is built on each read; with no interactor the search does nothing.
        /// </summary>
        public Command SearchCommand => new Command(() => Interactor?.Search());

        public Command ClearCommand => new Command(() => Interactor?.ClearProjectList());

        /// <summary>
        /// A tap picks the project, or unpicks it when it was picked.
        /// </summary>
        public Command ToggleCommand => new Command(item =>
        {
            if (item is DisplayedProject project)
            {
                // Passes the opposite of the current mark, so a tap on a marked row removes it.
                Interactor?.SelectedProject(project, !project.IsSelected);
            }
        });

        protected override void ExecuteBottomButtonCommand()
        {
            // The bottom button confirms the picks by routing back.
            Interactor?.Add();
        }
    }
}
