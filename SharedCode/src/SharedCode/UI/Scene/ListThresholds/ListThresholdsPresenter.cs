/*
 * Holds the bindable state of the threshold list page and hands user actions to the interactor.
 * The constructor wires the scene: the data passing object is also used as the router, its data
 * store is cast to the business logic, and the interactor gets references back to the router and
 * this presenter. Only after that are title, subtitle, button and the first data load requested.
 * Row taps arrive through SelectedItem, which passes the tap on and clears itself so the same row
 * can be tapped again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListThresholds
{
    /// <summary>
    /// Presenter for the threshold list; the page binds to it. The router is the data passing,
    /// and its data store must be the interactor.
    /// </summary>
    public class ListThresholdsPresenter : PresenterBase, ListThresholdsDisplayLogic
    {
        private ObservableCollection<DisplayedThreshold> _allItems = new ObservableCollection<DisplayedThreshold>();
        private FilterFormFields _filterFormFields = new FilterFormFields();
        private DisplayedThreshold _selectedItem;
        private bool _isListVisible;
        /// <summary>
        /// Starts true, so the page allows editing until LoadData reports the open mode.
        /// </summary>
        private bool _isEditable = true;
        private bool _isRefreshing;

        public ListThresholdsDataPassing DataPassing { get; set; }
        public ListThresholdsRoutingLogic Router { get; set; }
        public ListThresholdsBusinessLogic Interactor { get; set; }
        public ListThresholdsDataStore DataStore { get; set; }

        public ListThresholdsPresenter(ListThresholdsDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            // The as-casts give null when an object lacks the interface; Router may then be null,
            // which the interactor's null-conditional calls tolerate, but Interactor is used at
            // once and so must not be null.
            Router = DataPassing as ListThresholdsRoutingLogic;
            DataStore = DataPassing.DataStore;
            Interactor = DataStore as ListThresholdsBusinessLogic;
            // These references must be set before the calls below, because LoadData hands its rows
            // to Presenter.
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
            Interactor.LoadData();
        }

        /// <summary>
        /// LoadData replaces the whole collection, and the setter raises PropertyChanged so the
        /// page rebinds.
        /// </summary>
        public ObservableCollection<DisplayedThreshold> AllItems
        {
            get => _allItems;
            set
            {
                _allItems = value;
                OnPropertyChanged(nameof(AllItems));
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

        public bool IsListVisible
        {
            get => _isListVisible;
            set => SetProperty(ref _isListVisible, value);
        }

        public bool IsEditable
        {
            get => _isEditable;
            set => SetProperty(ref _isEditable, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// A tap selects the row; the interactor decides between editing and picking.
        /// </summary>
        public DisplayedThreshold SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The tapped row is raised and then reset to null, which clears the list's
                // highlight and lets the same row fire again on the next tap.
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (value != null)
                {
                    Interactor.ClickOnItem(value.DBEntity, value.IsSelected);
                    _selectedItem = null;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public Command SearchCommand => new Command(() => Interactor.Search());

        /// <summary>
        /// The command parameter is the row; anything else becomes a null threshold, which
        /// ClickOnMore ignores.
        /// </summary>
        public Command MoreCommand => new Command(item => Interactor.ClickOnMore((item as DisplayedThreshold)?.DBEntity));

        public Command RefreshCommand => new Command(async () =>
        {
            // IsRefreshing stays true for the whole cloud sync. The reload itself is posted to the
            // main thread, so it may finish after the flag is cleared.
            IsRefreshing = true;
            await Interactor.RefreshDataAsync();
            IsRefreshing = false;
        });

        public void SetListVisable(bool v)
        {
            IsListVisible = v;
        }

        public void SetEditable(bool v)
        {
            IsEditable = v;
        }

        public void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems)
        {
            // The menu goes out as a PopUpCustom message on the "message" channel, for whatever
            // listens there to show; the items are copied to a new list.
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.PopUpCustom,
                Title = name,
                MenuItems = menuItems.ToList()
            });
        }

        protected override void ExecuteBottomButtonCommand()
        {
            // The bottom button always opens the editor for a new threshold.
            Interactor.Add();
        }
    }
}
