/*
 * Acts as the bound view model of the plant-grouped mix list. It attaches itself and the router to
 * the interactor, runs the interactor's title, subtitle, button and load steps, and passes taps
 * and refreshes on. The interactor sets PlantAndMixList and the list visibility back on this
 * presenter.
 */
using System.Collections.Generic;
using Core.DAL;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListSCMixes
{
    /// <summary>
    /// Presenter for the plant-grouped mix list. The router is the data passing, and its data
    /// store must be the interactor.
    /// </summary>
    public class ListSCMixesPresenter : PresenterBase, ListSCMixesDisplayLogic
    {
        private IList<ConcreteMixList> _plantAndMixList = new List<ConcreteMixList>();
        private DisplayedSCMix _selectedItem;
        private bool _isListVisible;
        private bool _isRefreshing;

        public ListSCMixesDataPassing DataPassing { get; set; }
        public ListSCMixesRoutingLogic Router { get; set; }
        public ListSCMixesBusinessLogic Interactor { get; set; }

        /// <summary>
        /// Router and Presenter must be set before the update and load calls, which reach the page
        /// only through Presenter; a DataStore of another type leaves Interactor null and throws.
        /// </summary>
        public ListSCMixesPresenter(ListSCMixesDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = DataPassing as ListSCMixesRoutingLogic;
            Interactor = DataPassing.DataStore as ListSCMixesBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
            Interactor.LoadData();
        }

        public IList<ConcreteMixList> PlantAndMixList
        {
            get => _plantAndMixList;
            set
            {
                _plantAndMixList = value;
                // The change is raised on every set, because LoadData always supplies a new list.
                OnPropertyChanged(nameof(PlantAndMixList));
            }
        }

        public bool IsListVisible
        {
            get => _isListVisible;
            set => SetProperty(ref _isListVisible, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public DisplayedSCMix SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // A non-null selection passes the row's entity and its IsSelected flag on;
                // clearing to null makes no call.
                if (value != null)
                {
                    Interactor.ClickOnItem(value.DBEntity, value.IsSelected);
                }
            }
        }

        /// <summary>
        /// IsRefreshing stays true for the whole awaited sync.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await Interactor.RefreshDataAsync();
            IsRefreshing = false;
        });

        public void SetListVisable(bool v)
        {
            IsListVisible = v;
        }
    }
}
