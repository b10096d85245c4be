using System.Collections.ObjectModel;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    /// <summary>
    /// Presenter of the Bluetooth scan list; the page binds to it. It wires itself to the
    /// interactor and router handed over through the data passing object.
    /// </summary>
    public class ScanBLESensorsPresenter : PresenterBase, ScanBLESensorsDisplayLogic
    {
        #region variables
        private ObservableCollection<DisplayedBLESensor> _allItems = new ObservableCollection<DisplayedBLESensor>();
        private bool _isScanBarVisible;
        private bool _isRefreshing;
        #endregion

        #region VIP
        public ScanBLESensorsBusinessLogic Interactor { get; private set; }
        public ScanBLESensorsDataStore DataStore { get; private set; }
        public ScanBLESensorsRoutingLogic Router { get; private set; }
        #endregion

        public ScanBLESensorsPresenter(ScanBLESensorsDataPassing dataPassing)
        {
            Router = dataPassing as ScanBLESensorsRoutingLogic;
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ScanBLESensorsBusinessLogic;

            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                Interactor.LoadData();
            }
        }

        public ObservableCollection<DisplayedBLESensor> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value ?? new ObservableCollection<DisplayedBLESensor>()); }
        }

        /// <summary>
        /// The sensor locate/scan buttons are for adding sensors to a section only.
        /// </summary>
        public bool IsSectionAvailable => DataStore?.section != null;

        public bool IsScanBarVisible
        {
            get { return _isScanBarVisible; }
            set { SetProperty(ref _isScanBarVisible, value); }
        }

        public void SetScanBarVisible(bool v)
        {
            IsScanBarVisible = v;
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        /// <summary>
        /// A tap on a row; the list clears its selection itself, so the getter stays null.
        /// </summary>
        public DisplayedBLESensor SelectedSensor
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    Interactor?.ClickOnItem(value);
                }
            }
        }

        public Command SortCommand => new Command(() => Interactor?.SortSensors());

        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
            IsRefreshing = false;
        });

        public Command SwitchToQRScanningCommand => new Command(() => Interactor?.SwitchToQRScanning());
    }
}
