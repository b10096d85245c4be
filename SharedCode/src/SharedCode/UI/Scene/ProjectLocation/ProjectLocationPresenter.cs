/*
 * Backs a map screen for choosing a project location as a bindable presenter. The constructor
 * takes one object that serves as both router and data-store holder, wires that data store in as
 * the interactor, then has the interactor push title, pin and bottom-button state. Map clicks, the
 * bottom button and clearing are all forwarded to the interactor, which calls back through the
 * presenter reference it is given.
 */
using Xamarin.Forms.Maps;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ProjectLocation
{
    public class ProjectLocationPresenter : PresenterBase, IPresenter
    {
        ProjectLocationDataPassing ProjectLocationDataPassing { get; set; }
        ProjectLocationInteractor Interactor { get; set; }
        ProjectLocationDataStore DataStore { get; set; }
        ProjectLocationRouter Router { get; set; }

        public ProjectLocationPresenter(ProjectLocationDataPassing projectLocationDataPassing)
        {
            ProjectLocationDataPassing = projectLocationDataPassing;

            // Setup must run first, because InitUI calls Interactor, which stays null until Setup
            // assigns it.
            Setup();
            InitUI();
        }

        void InitUI()
        {
            Interactor.UpdateTitle();
            Interactor.UpdateMapPin();
            Interactor.UpdateBottomButton();
        }

        void Setup()
        {
            // If DataStore is not a ProjectLocationInteractor, as yields null and the Interactor
            // assignments below throw; an object that is not a router just leaves Router null.
            Router = ProjectLocationDataPassing as ProjectLocationRouter;
            DataStore = ProjectLocationDataPassing.DataStore;
            Interactor = DataStore as ProjectLocationInteractor;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // Goes through the setter so bound views get a change notification for the initial
            // address.
            Address = DataStore.Address;
        }

        public string _address;
        public string Address
        {
            get => _address; 
            set
            {
                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        public Xamarin.Forms.Maps.Pin _pin;
        public Xamarin.Forms.Maps.Pin Pin
        {
            get => _pin; 
            set
            {
                _pin = value;
                OnPropertyChanged(nameof(Pin));
            }
        }

        public void GetLocation(MapClickedEventArgs e)
        {
            Interactor.GetLocation(e);
        }

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor.UpdateLocation();
        }

        public void ClearLocation()
        {
            Interactor.ClearLocation();
        }
    }
}
