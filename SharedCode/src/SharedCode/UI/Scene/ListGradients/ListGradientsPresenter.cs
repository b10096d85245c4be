/*
 * Acts as the bound view model of the gradient list. It attaches itself and the router to the
 * interactor when it is constructed, then exposes the list, its flags and the commands the page
 * binds to. Taps, the more button, pull to refresh and the bottom button go straight to the
 * interactor, and the interactor sets AllItems and the flags back on this presenter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListGradients
{
    /// <summary>
    /// Presenter for the gradient list; the page binds to it. The router is the data passing, and
    /// its data store must be the interactor.
    /// </summary>
    public class ListGradientsPresenter : PresenterBase, ListGradientsDisplayLogic
    {
        private ObservableCollection<DisplayedGradient> _allItems = new ObservableCollection<DisplayedGradient>();
        private DisplayedGradient _selectedItem;
        private bool _isListVisible;
        private bool _isEditable;
        private bool _isRefreshing;

        public ListGradientsDataPassing DataPassing { get; set; }
        public ListGradientsRoutingLogic Router { get; set; }
        public ListGradientsBusinessLogic Interactor { get; set; }

        /// <summary>
        /// The order matters: Router and Presenter must be set on the interactor before the Update
        /// calls and LoadData, because those reach the page only through Presenter. If DataStore is
        /// not a ListGradientsBusinessLogic, Interactor is null and the next assignment throws.
        /// </summary>
        public ListGradientsPresenter(ListGradientsDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = DataPassing as ListGradientsRoutingLogic;
            Interactor = DataPassing.DataStore as ListGradientsBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
            Interactor.LoadData();
        }

        public ObservableCollection<DisplayedGradient> AllItems
        {
            get => _allItems;
            set
            {
                _allItems = value;
                // The change is raised on every set, because LoadData always supplies a new
                // collection.
                OnPropertyChanged(nameof(AllItems));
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
        /// Set by the page on a tap; opens the gradient graph.
        /// </summary>
        public DisplayedGradient SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // Clearing the selection to null raises the change but opens nothing; a real tap
                // is always passed on with isSelected true.
                if (value != null)
                {
                    Interactor.ClickOnItem(value, true);
                }
            }
        }

        /// <summary>
        /// A new Command is made on every read; a parameter that is not a DisplayedGradient becomes
        /// null, which ClickOnMore ignores.
        /// </summary>
        public Command MoreCommand => new Command(item => Interactor.ClickOnMore(item as DisplayedGradient));

        /// <summary>
        /// IsRefreshing stays true for the whole awaited sync and the reload request that follows
        /// it.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await Interactor.RefreshDataAsync();
            IsRefreshing = false;
        });

        public void SetListVisible(bool v)
        {
            IsListVisible = v;
        }

        public void SetEditable(bool v)
        {
            IsEditable = v;
        }

        public void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems)
        {
            // The menu is not opened here but broadcast as a "message" of type PopUpCustom, and
            // whichever subscriber listens for it shows the popup; the items are copied into a new
            // list.
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.PopUpCustom,
                Title = name,
                MenuItems = menuItems.ToList()
            });
        }

        protected override void ExecuteBottomButtonCommand()
        {
            // The bottom button always means adding a new gradient.
            Interactor.Add();
        }
    }
}
