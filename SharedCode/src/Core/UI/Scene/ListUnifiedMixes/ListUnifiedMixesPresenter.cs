/*
 * Holds the view state of the unified mixes page and forwards search, refresh, taps and the bottom
 * button to the interactor. All start-up work runs in the constructor, in a fixed order. It wires
 * the interactor and shows title, subtitle and button. It then loads the stored mixes, subscribes
 * to store changes and last starts a refresh. The cached list therefore appears at once and is
 * rebuilt when the sync ends.
 */
using System.Collections.Generic;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListProducerMixes;
using Xamarin.Forms;

namespace Core.UI.Scene.ListUnifiedMixes
{
    /// <summary>
    /// Presenter of the unified mixes page. The page has no appearing hooks, so the presenter
    /// loads the list, follows store changes and syncs the approved mixes from the start.
    /// </summary>
    public class ListUnifiedMixesPresenter : PresenterBase, ListUnifiedMixesModel
    {
        private IEnumerable<UnifiedMixGroup> _producerMixes = new List<UnifiedMixGroup>();
        private bool _isListVisible = true;
        private bool _isRefreshing;
        private UnifiedMixListHelper _selectedItem;

        public ListUnifiedMixesBusinessLogic Interactor { get; private set; }
        public ListUnifiedMixesDataStore DataStore { get; private set; }

        public ListUnifiedMixesPresenter(ListUnifiedMixesDataPassing dataPassing)
        {
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ListUnifiedMixesBusinessLogic;
            if (Interactor != null)
            {
                Interactor.Presenter = this;
                // Router is set only when the data passing object is a ListUnifiedMixesRouter;
                // otherwise it stays null and the interactor's Router?.RouteBack does nothing.
                Interactor.Router = dataPassing as ListUnifiedMixesRouter;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                // LoadData runs before the subscription and the refresh, so stored mixes show
                // without waiting for the network.
                Interactor.LoadData();
                Interactor.SubscriptDBUpdate();
                // The command's async body is started without being awaited, so the constructor
                // returns while the sync runs.
                RefreshCommand.Execute(null);
            }
        }

        public IEnumerable<UnifiedMixGroup> ProducerMixes
        {
            get { return _producerMixes; }
            set { SetProperty(ref _producerMixes, value); }
        }

        /// <summary>
        /// Search reads its search text from here on each run; SearchCommand reruns the filter.
        /// </summary>
        public FilterFormFields FilterFormFields { get; set; } = new FilterFormFields();

        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { SetProperty(ref _isListVisible, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                // IsLoading is derived from IsRefreshing, so its change is raised only when
                // IsRefreshing really changed value.
                if (SetProperty(ref _isRefreshing, value))
                {
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        public bool IsLoading => IsRefreshing;

        /// <summary>
        /// The page reports taps through Interactor.OnItemSelected; the selection is cleared so a
        /// row can be tapped again.
        /// </summary>
        public UnifiedMixListHelper SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (value != null)
                {
                    // The value is cleared right after its change is raised, so bindings see the
                    // row and then null.
                    _selectedItem = null;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public Command SearchCommand => new Command(() => Interactor?.Search());

        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
            IsRefreshing = false;
        });

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Add();
        }
    }
}
