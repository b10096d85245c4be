/*
 * Presents the sensor data screen in the VIP pattern. The constructor takes the router, the data
 * store and the interactor from the one data passing object, registers itself as the interactor's
 * presenter and asks it for the title, subtitle and data. After that the flow is a loop. User
 * input (tab taps, carousel swipes, the three-dot button, dialog buttons and the pouring-time
 * pickers) goes to the interactor, which answers through the Display methods that set bindable
 * properties the page reads. State shared across calls is the selected tab with its opacities, the
 * one open download dialog, and the pouring-time picking sequence with its minimum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Core.BLE;
using Core.BLE.Models;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ViewSensorData.Templates;
using SharedCode.UI.Scene.ViewSensorData.ViewModels;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData
{
    // MARK: - Presenter
    /// <summary>
    /// Presenter of the sensor data page; the page binds to it. It holds one presenter per page of
    /// the carousel (overview, temperature, strength, maturity, photos), the tab bar state and
    /// the download dialog, and wires itself to the interactor and router handed over through
    /// the data passing object.
    /// </summary>
    public class ViewSensorDataPresenter : PresenterBase, ViewSensorDataDisplayLogic
    {
        #region Tabs
        /// <summary>
        /// Each value is both a tab index and a carousel position, so the order of PageItemsSource
        /// must follow it. DisplayTabView accepts only values from OverviewTab to ImageTab, so the
        /// range has to stay contiguous.
        /// </summary>
        public const int OverviewTab = 0;
        public const int TemperatureTab = 1;
        public const int StrengthTab = 2;
        public const int MaturityTab = 3;
        public const int ImageTab = 4;

        /// <summary>
        /// Opacity of the tab shown and of the others.
        /// </summary>
        private const double SelectedOpacity = 1.0;
        private const double UnselectedOpacity = 0.5;
        #endregion

        #region variables
        private ObservableCollection<ISensorDataPresenter> _pageItemsSource = new ObservableCollection<ISensorDataPresenter>();
        private SensorDataDetailPresenter _detail;
        private SensorDataGraphPresenter _temperatureGraph;
        private SensorDataGraphPresenter _humidityGraph;
        private SensorDataGraphPresenter _temperatureAndHumidityGraph;
        private SensorDataGraphPresenter _strenthGraph;
        private SensorDataGraphPresenter _maturityGraph;
        private SensorDataPhotoPresenter _photo;
        /// <summary>
        /// Backing value of Position. DisplayTabView writes it directly so the interactor is not
        /// told again about a change it asked for.
        /// </summary>
        private int _position;
        /// <summary>
        /// The initial flags and opacities below match position 0, the overview tab, until the
        /// first DisplayTabView.
        /// </summary>
        private bool _isDataTabSelected = true;
        private bool _isTemperatureTabSelected;
        private bool _isStrengthTabSelected;
        private bool _isMaturityTabSelected;
        private bool _isImageTabSelected;
        private double _overviewOpacity = SelectedOpacity;
        private double _temperatureOpacity = UnselectedOpacity;
        private double _strengthOpacity = UnselectedOpacity;
        private double _maturityOpacity = UnselectedOpacity;
        private double _imageOpacity = UnselectedOpacity;
        private bool _isGraphSeen;
        private BLEDataDownloadingViewManager _downloadingViewManager;
        private DatePicker _dp;
        private TimePicker _tp;
        /// <summary>
        /// True from DisplayDateTimePickerAsync until the next time-picker unfocus; the Unfocused
        /// handlers do nothing while it is false.
        /// </summary>
        private bool _isPickingPouringTime;
        /// <summary>
        /// Kept from the last DisplayDateTimePickerAsync so TimePicker_Unfocused can clamp the
        /// picked value.
        /// </summary>
        private DateTime _minimumDateTime;
        #endregion

        #region VIP
        public ViewSensorDataBusinessLogic Interactor { get; private set; }
        public ViewSensorDataDataStore DataStore { get; private set; }
        public ViewSensorDataRoutingLogic Router { get; private set; }
        #endregion

        public ViewSensorDataPresenter(ViewSensorDataDataPassing dataPassing)
        {
            // All three roles come from one object through casts. If dataPassing does not
            // implement the routing logic, Router is null. If dataPassing is null or its store is
            // not business logic, Interactor is null, nothing is loaded and every command below
            // does nothing.
            Router = dataPassing as ViewSensorDataRoutingLogic;
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ViewSensorDataBusinessLogic;

            IsRightActionImageVisible = true;
            RightImageSource = ResourceManager.GetIconOf3dotMenu();
            // Binds the page title to Title, resolved against the page's binding context.
            Router?.ScenePage?.SetBinding(Page.TitleProperty, nameof(Title));

            if (Interactor != null)
            {
                // Presenter and Router are set before the three calls, so any display call the
                // interactor makes during them reaches this object.
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.LoadData();
            }
        }

        #region Carousel pages
        /// <summary>
        /// The carousel pages, each shown with the view TheTemplateSelector picks. Their order must
        /// match the tab constants because Position doubles as the tab index.
        /// </summary>
        public ObservableCollection<ISensorDataPresenter> PageItemsSource
        {
            get { return _pageItemsSource; }
            set { SetProperty(ref _pageItemsSource, value); }
        }

        /// <summary>
        /// Picks the view of each carousel page from its presenter type.
        /// </summary>
        public DataTemplateSelector TheTemplateSelector { get; } = new ViewSensorDataViewTemplateSelector();

        public SensorDataDetailPresenter Detail
        {
            get { return _detail; }
            set { SetProperty(ref _detail, value); }
        }

        public SensorDataGraphPresenter TemperatureGraph
        {
            get { return _temperatureGraph; }
            set { SetProperty(ref _temperatureGraph, value); }
        }

        public SensorDataGraphPresenter HumidityGraph
        {
            get { return _humidityGraph; }
            set { SetProperty(ref _humidityGraph, value); }
        }

        public SensorDataGraphPresenter TemperatureAndHumidityGraph
        {
            get { return _temperatureAndHumidityGraph; }
            set { SetProperty(ref _temperatureAndHumidityGraph, value); }
        }

        public SensorDataGraphPresenter StrenthGraph
        {
            get { return _strenthGraph; }
            set { SetProperty(ref _strenthGraph, value); }
        }

        public SensorDataGraphPresenter MaturityGraph
        {
            get { return _maturityGraph; }
            set { SetProperty(ref _maturityGraph, value); }
        }

        public SensorDataPhotoPresenter Photo
        {
            get { return _photo; }
            set { SetProperty(ref _photo, value); }
        }

        /// <summary>
        /// The carousel page shown; swiping reports the new page to the interactor.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                // Only a value that SetProperty reports as changed goes to the interactor, so the
                // carousel echoing back a position set by DisplayTabView does not call it again.
                if (SetProperty(ref _position, value))
                {
                    Interactor?.OnCarouselPositionChanged(value);
                }
            }
        }
        #endregion

        #region Tab bar
        /// <summary>
        /// A new Command is made on each read. Taps don't change the tab themselves but ask the
        /// interactor, which answers through DisplayTabView.
        /// </summary>
        public ICommand Tab0Command => new Command(() => Interactor?.SwitchTabView(OverviewTab));
        public ICommand Tab1Command => new Command(() => Interactor?.SwitchTabView(TemperatureTab));
        public ICommand Tab2Command => new Command(() => Interactor?.SwitchTabView(StrengthTab));
        public ICommand Tab3Command => new Command(() => Interactor?.SwitchTabView(MaturityTab));
        public ICommand Tab4Command => new Command(() => Interactor?.SwitchTabView(ImageTab));

        /// <summary>
        /// Shows the given tab: the carousel moves to it and the tab bar marks it.
        /// </summary>
        public void DisplayTabView(int v)
        {
            if (v < OverviewTab || v > ImageTab)
                return;

            // Raised by hand instead of through the Position setter, which would report the change
            // back to the interactor for a switch it started itself.
            _position = v;
            OnPropertyChanged(nameof(Position));

            // Exactly one flag becomes true; for v = 3 only IsMaturityTabSelected is true.
            IsDataTabSelected = v == OverviewTab;
            IsTemperatureTabSelected = v == TemperatureTab;
            IsStrengthTabSelected = v == StrengthTab;
            IsMaturityTabSelected = v == MaturityTab;
            IsImageTabSelected = v == ImageTab;

            // Opacities are read from the flags just set, so these lines must follow them; for v =
            // 3, MaturityOpacity becomes 1.0 and the other four 0.5.
            OverviewOpacity = IsDataTabSelected ? SelectedOpacity : UnselectedOpacity;
            TemperatureOpacity = IsTemperatureTabSelected ? SelectedOpacity : UnselectedOpacity;
            StrengthOpacity = IsStrengthTabSelected ? SelectedOpacity : UnselectedOpacity;
            MaturityOpacity = IsMaturityTabSelected ? SelectedOpacity : UnselectedOpacity;
            ImageOpacity = IsImageTabSelected ? SelectedOpacity : UnselectedOpacity;
        }

        public bool IsDataTabSelected
        {
            get { return _isDataTabSelected; }
            set { SetProperty(ref _isDataTabSelected, value); }
        }

        public bool IsTemperatureTabSelected
        {
            get { return _isTemperatureTabSelected; }
            set { SetProperty(ref _isTemperatureTabSelected, value); }
        }

        public bool IsStrengthTabSelected
        {
            get { return _isStrengthTabSelected; }
            set { SetProperty(ref _isStrengthTabSelected, value); }
        }

        public bool IsMaturityTabSelected
        {
            get { return _isMaturityTabSelected; }
            set { SetProperty(ref _isMaturityTabSelected, value); }
        }

        public bool IsImageTabSelected
        {
            get { return _isImageTabSelected; }
            set { SetProperty(ref _isImageTabSelected, value); }
        }

        public double OverviewOpacity
        {
            get { return _overviewOpacity; }
            set { SetProperty(ref _overviewOpacity, value); }
        }

        public double TemperatureOpacity
        {
            get { return _temperatureOpacity; }
            set { SetProperty(ref _temperatureOpacity, value); }
        }

        public double StrengthOpacity
        {
            get { return _strengthOpacity; }
            set { SetProperty(ref _strengthOpacity, value); }
        }

        public double MaturityOpacity
        {
            get { return _maturityOpacity; }
            set { SetProperty(ref _maturityOpacity, value); }
        }

        public double ImageOpacity
        {
            get { return _imageOpacity; }
            set { SetProperty(ref _imageOpacity, value); }
        }

        /// <summary>
        /// True once the user looked at a graph of this sensor.
        /// </summary>
        public bool IsGraphSeen
        {
            get { return _isGraphSeen; }
            set { SetProperty(ref _isGraphSeen, value); }
        }
        #endregion

        #region Menus and dialogs
        /// <summary>
        /// The three-dot button of the bar opens the sensor menu.
        /// </summary>
        public override ICommand RightActionCommand => new Command(() => Interactor?.ClickOnMore());

        public void DisplayMoreMenu(string title, List<ImageMenuItem> menuItems)
        {
            // Sent with this presenter as sender to whoever subscribes to Message.KeyMessage.
            // ToList gives the message its own copy, so later changes to the caller's list don't
            // reach it, and a null list stays null.
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Menu,
                Title = title,
                MenuItems = menuItems?.ToList()
            });
        }

        /// <summary>
        /// Shows the download progress; its offline, cancel and reconnect buttons go to the
        /// interactor.
        /// </summary>
        public void DisplayDownloadingProgressDialog(SmartSensorDevice device, bool canOffline = false, string message = "", BoosterManagerInterface boosterManagerInterface = null)
        {
            var page = Router?.ScenePage;
            // Without a page to show it on or a device to download from, no dialog opens and any
            // existing one stays.
            if (page == null || device == null)
                return;

            // Closes and drops any previous dialog first, so at most one is shown at a time.
            HideDownloadProgressDialog();
            _downloadingViewManager = new BLEDataDownloadingViewManager(page, device, canOffline, boosterManagerInterface);
            // Handlers are attached before ShowProgressDialog, so each button is wired as soon as
            // it can be pressed.
            _downloadingViewManager.OnOfflineCommandExecuted += (sender, e) => Interactor?.OffLine();
            _downloadingViewManager.OnCancellCommandExecuted += (sender, e) => Interactor?.Cancel();
            _downloadingViewManager.OnReconnectCommandExecuted += (sender, e) => Interactor?.Reconnect();
            _downloadingViewManager.ShowProgressDialog();
            // An empty message, the default, leaves the manager's own progress text in place.
            if (!string.IsNullOrEmpty(message))
            {
                _downloadingViewManager.UpdateProgressText(message);
            }
        }

        public void HideDownloadProgressDialog()
        {
            // Can be called when no dialog is open; clearing the field makes a second call do
            // nothing.
            _downloadingViewManager?.HideProgressDialog();
            _downloadingViewManager = null;
        }

        /// <summary>
        /// Offers taking or choosing a photo of the sensor; an existing photo may be deleted.
        /// </summary>
        public void DisplayImagePicker()
        {
            // Only a ContentPage hosts the picker dialog; for any other page, or with no router,
            // nothing is shown.
            if (!(Router?.ScenePage is ContentPage page))
                return;

            // BeginInvokeOnMainThread queues the dialog on the UI thread whatever thread calls
            // this, and the method returns before the dialog is closed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Tells the picker whether a photo is shown now; this is false when there is no
                // photo presenter.
                await ImagePicker.Instance().showImagePickerDialogAsync(page, Photo?.IsVisibleImage ?? false);
            });
        }
        #endregion

        #region Pouring time
        public DatePicker DP
        {
            get { return _dp; }
            set
            {
                // The Unfocused handler moves from the old picker to the new one, so replacing a
                // picker leaves no double or stale subscription.
                if (_dp != null)
                    _dp.Unfocused -= DatePicker_Unfocused;
                _dp = value;
                if (_dp != null)
                    _dp.Unfocused += DatePicker_Unfocused;
            }
        }

        public TimePicker TP
        {
            get { return _tp; }
            set
            {
                if (_tp != null)
                    _tp.Unfocused -= TimePicker_Unfocused;
                _tp = value;
                if (_tp != null)
                    _tp.Unfocused += TimePicker_Unfocused;
            }
        }

        /// <summary>
        /// Opens the page's date picker, then its time picker; the time chosen (not before the
        /// minimum) goes to the interactor.
        /// </summary>
        public void DisplayDateTimePickerAsync(DateTime selectedDateTime, DateTime minimumDateTime)
        {
            // Both pickers must have been set by the page first; otherwise nothing opens.
            if (DP == null || TP == null)
                return;

            _minimumDateTime = minimumDateTime;
            // Clamps the start value: with a minimum of 09:30 and a proposed 08:00 on the same
            // day, both pickers open at 09:30.
            if (selectedDateTime < minimumDateTime)
                selectedDateTime = minimumDateTime;

            // The date picker can enforce only a date minimum and the time picker none, so the
            // full minimum is checked again in TimePicker_Unfocused.
            DP.MinimumDate = minimumDateTime.Date;
            DP.Date = selectedDateTime.Date;
            TP.Time = selectedDateTime.TimeOfDay;
            // Set before Focus so the date picker's unfocus goes on to open the time picker.
            _isPickingPouringTime = true;
            DP.Focus();
        }

        private void DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            // Chains the second step: closing the date picker during the sequence opens the time
            // picker, while outside the sequence nothing happens.
            if (_isPickingPouringTime)
                TP?.Focus();
        }

        private void TimePicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (!_isPickingPouringTime)
                return;

            // Cleared first so a later unfocus doesn't send the time again. Any unfocus ends the
            // sequence and sends the values shown, whether or not they were changed.
            _isPickingPouringTime = false;
            // Date part plus time of day. For example, 09:00 on the minimum day against a 09:30
            // minimum is raised to 09:30 below.
            var chosen = DP.Date.Date + TP.Time;
            if (chosen < _minimumDateTime)
                chosen = _minimumDateTime;
            Interactor?.SetSelectedPouringTime(chosen);
        }
        #endregion
    }
}
