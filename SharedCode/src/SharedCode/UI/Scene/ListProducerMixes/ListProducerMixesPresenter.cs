/*
 * Acts as the bound view model of the producer mix page. It attaches itself and the router to the
 * interactor, then exposes the groups, search fields, flags and commands. Search reads its text
 * from FilterFormFields, and the interactor's results come back through ProducerMixes,
 * IsListVisible and FilterButtonEnabled. Menus go out as a "message" broadcast.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListProducerMixes
{
    /// <summary>
    /// Presenter for the producers' mixes; the page binds to it. The router is the data passing,
    /// and its data store must be the interactor.
    /// </summary>
    public class ListProducerMixesPresenter : PresenterBase, ListProducerMixesModel
    {
        private List<ProducerMixGroup> _producerMixes = new List<ProducerMixGroup>();
        private FilterFormFields _filterFormFields = new FilterFormFields();
        private ProducerMixListHelper _selectedItem;
        private bool _isRefreshing;
        private bool _isListVisible;
        private bool _filterButtonEnabled;

        public ListProducerMixesDataPassing DataPassing { get; set; }
        public ListProducerMixesRouter Router { get; set; }
        public ListProducerMixesInteractor Interactor { get; set; }

        /// <summary>
        /// DataStore must be exactly a ListProducerMixesInteractor; for any other type the cast
        /// gives null and the next assignment throws.
        /// </summary>
        public ListProducerMixesPresenter(ListProducerMixesDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = DataPassing as ListProducerMixesRouter;
            Interactor = DataPassing.DataStore as ListProducerMixesInteractor;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            // Stored mixes show at once. The refresh below is started but not awaited, so the
            // constructor returns before the sync ends, and the list reloads when the sync
            // finishes.
            Interactor.LoadData();
            // Nothing else stores the producers, and an empty list hides its pull to refresh.
            RefreshCommand.Execute(null);
        }

        public List<ProducerMixGroup> ProducerMixes
        {
            get => _producerMixes;
            set
            {
                _producerMixes = value;
                // The change is raised on every set, because LoadData always supplies a new list.
                OnPropertyChanged(nameof(ProducerMixes));
            }
        }

        public FilterFormFields FilterFormFields
        {
            get => _filterFormFields;
            set
            {
                _filterFormFields = value;
                OnPropertyChanged(nameof(FilterFormFields));
            }
        }

        public ProducerMixListHelper SelectedItem
        {
            get => _selectedItem;
            // A selection here is only stored and announced; no interactor call follows.
            set => SetProperty(ref _selectedItem, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsListVisible
        {
            get => _isListVisible;
            set => SetProperty(ref _isListVisible, value);
        }

        /// <summary>
        /// The filter opens only when some plant gives places to choose from.
        /// </summary>
        public bool FilterButtonEnabled
        {
            get => _filterButtonEnabled;
            set => SetProperty(ref _filterButtonEnabled, value);
        }

        /// <summary>
        /// The search text is read when the command runs, not when the command is made.
        /// </summary>
        public Command SearchCommand => new Command(() => Interactor.Search(FilterFormFields.SearchText));

        public Command NavigateToFilterPage => new Command(() => Interactor.NavigateToFilterPage());

        /// <summary>
        /// IsRefreshing stays true for the whole awaited sync.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await Interactor.RefreshDataAsync();
            IsRefreshing = false;
        });

        public void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems)
        {
            // Whichever subscriber listens for the "message" broadcast shows the PopUpCustom
            // popup; the items are copied into a new list.
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.PopUpCustom,
                Title = name,
                MenuItems = menuItems.ToList()
            });
        }
    }
}
