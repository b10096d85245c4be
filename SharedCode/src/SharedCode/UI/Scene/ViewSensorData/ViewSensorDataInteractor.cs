/*
 * Runs the sensor data screen. LoadData builds a carousel of an overview, three graphs and a photo
 * page, draws them from the readings stored on Sensor, and starts a Bluetooth download when the
 * device is in range, the permissions allow it and the project is neither demo nor archived. Every
 * path that changes data ends in UpdateUI, which redraws the overview and the temperature graph at
 * once and fills in strength and maturity when the background calculation returns. Edits pass
 * CanEdit, are saved through SaveSensor under the database lock, refresh the page and tell the
 * sensor list to reload. Event subscriptions are guarded by flags, and UI work from events is
 * marshalled to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.BLE;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.DialogUtil;
using Core.Utility.Messages;
using Core.Utility.Properties;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ViewSensorData.ViewModels;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData
{
    // MARK: - Interactor
    /// <summary>
    /// Interactor of the sensor data page. It shows the stored data of the sensor at once and,
    /// when the sensor is in range, downloads its new readings first; mix, threshold, pouring
    /// time and photo are set from here and saved to the local database.
    /// </summary>
    public class ViewSensorDataInteractor : ObservableObject, ViewSensorDataBusinessLogic, ViewSensorDataDataStore
    {
        #region Database
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        #endregion

        #region Variables
        /// <summary>
        /// 0 shows the cable temperature, 1 the body temperature (SR3 sensors have both).
        /// </summary>
        private int _temperatureTypeIndex;
        /// <summary>
        /// True for the length of a download. DownloadDataAsync returns at once while it is set,
        /// and CancelSensorConnection cancels the connection only when it is set.
        /// </summary>
        private bool _isDownloading;
        /// <summary>
        /// These three flags make each subscribe attach its handler once and each unsubscribe
        /// detach it only if it is attached.
        /// </summary>
        private bool _isSensorSubscribed;
        private bool _isDeviceSubscribed;
        private bool _isDeviceStateSubscribed;
        /// <summary>
        /// The last result handed to ShowCalculation; null when the sensor had no data.
        /// </summary>
        private SensorCalculationTaskResult _lastResult;
        /// <summary>
        /// Kept in a property so the handler lambda can remove itself from the picker's data store
        /// after the first change.
        /// </summary>
        private PropertyChangedEventHandler MixPickedEventHandler { get; set; }
        private PropertyChangedEventHandler ThresholdPickedEventHandler { get; set; }
        #endregion

        #region Data store
        /// <summary>
        /// View opens the page read-only: no download, no edits, no AI check, and the menu offers
        /// only the report.
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.List;
        public Sensor Sensor { get; set; }
        public SmartSensorDevice Device { get; set; }
        public BoosterManagerInterface Booster { get; set; }
        /// <summary>
        /// Set by the opener and cleared when the connection drops. It decides whether LoadData
        /// downloads and which signal icon is shown.
        /// </summary>
        public bool HasSignal { get; set; }
        /// <summary>
        /// Set by Cancel and CancelSensorConnection; a download that finishes afterwards leaves the
        /// page as it is. It is reset at the start of each download.
        /// </summary>
        public bool IsCancellationRequested { get; set; }

        /// <summary>
        /// The sensor list reloads its rows from the database.
        /// </summary>
        public void NotifySensorListSceneToUpdate()
        {
            // Sends the sensor as the message argument under "sensors_load_data".
            MessagingCenter.Send<object, object>(this, "sensors_load_data", Sensor);
        }
        #endregion

        #region VIP
        public ViewSensorDataDisplayLogic Presenter { get; set; }
        public ViewSensorDataRoutingLogic Router { get; set; }
        #endregion

        #region Title
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(Sensor?.Name ?? string.Empty, false);
        }

        public void UpdateSubtitle()
        {
            var section = Sensor?.Section;
            // Project "Tower" with section "Level 3" gives "Tower > Level 3". Without a project
            // name only the section name is shown, and without a section the subtitle is empty.
            var subtitle = section?.Project?.Name != null ? section.Project.Name + " > " + section.Name : section?.Name;
            Presenter?.DisplaySubtitle(subtitle ?? string.Empty, false);
        }
        #endregion

        #region Load
        /// <summary>
        /// An SR3 is recognized by its stored type or, failing that, by its model number.
        /// </summary>
        private bool IsSR3 => Sensor != null && (Sensor.SensorType == (int)SensorType.SR3 ||
                                                 (Sensor.ModelNumber != null && GlobalValues.IsSR3Sensor(Sensor.ModelNumber)));

        private Project Project => Sensor?.Section?.Project;

        /// <summary>
        /// Builds the pages of the carousel (in the order of the tab bar), shows the stored data
        /// and, with the sensor in range, downloads its new readings.
        /// </summary>
        public void LoadData()
        {
            if (Presenter == null || Sensor == null)
                return;

            // One pair of command objects is shared by the overview and all the graphs, so every
            // "set mix" or "set time" button opens the same picker.
            var pickMix = new Command(PickMix);
            var pickPouringTime = new Command(PickPouringTime);
            Presenter.Detail = new SensorDataDetailPresenter
            {
                PickMixCommand = pickMix,
                PickPouringTimeCommand = pickPouringTime,
                TemperatureTypeCommand = new Command(index => TemperatureTypeChanged(Convert.ToInt32(index))),
                CardCommand = new Command(ClickOnCard),
                IsSmartRock3Sensor = IsSR3,
                TemperatureType = new List<string> { Sensor.TruncatedCableLabel, Sensor.TruncatedBodyLabel },
                SensorStatusFontSize = 40
            };
            Presenter.TemperatureGraph = NewGraph(StringService.GetLocalizedString("all_temperature_capital"), pickMix, pickPouringTime);
            Presenter.StrenthGraph = NewGraph(StringService.GetLocalizedString("all_strength_capital"), pickMix, pickPouringTime);
            Presenter.MaturityGraph = NewGraph(StringService.GetLocalizedString("all_maturity_capital"), pickMix, pickPouringTime);
            Presenter.Photo = new SensorDataPhotoPresenter { PhotoAction = new Command(SetPhoto) };
            // The position in this list is the carousel and tab index: 0 overview, 1 temperature,
            // 2 strength, 3 maturity, 4 photo. The tab constants used by ClickOnCard and
            // MarkGraphSeen must follow this order.
            Presenter.PageItemsSource = new ObservableCollection<ISensorDataPresenter>
            {
                Presenter.Detail,
                Presenter.TemperatureGraph,
                Presenter.StrenthGraph,
                Presenter.MaturityGraph,
                Presenter.Photo
            };
            Presenter.IsGraphSeen = Sensor.IsGraphSeen;
            Presenter.DisplayTabView(0);

            // The stored data is shown first, so the page is filled even while a download runs or
            // after it fails.
            UpdateUI();
            LoadPhoto();

            // A download needs all of these: a signal, a device, the connect permission, an
            // opening other than View, and a project that is neither demo nor archived (a missing
            // project counts as neither). In every other case the page works offline.
            if (HasSignal && Device != null && Account.Current.AppConnectGranted && OpenFor != OpenType.View &&
                !(Project?.IsDemo ?? false) && !(Project?.IsArchived ?? false))
            {
                DownloadDataAsync();
            }
            else
            {
                OffLine();
            }
        }

        private SensorDataGraphPresenter NewGraph(string title, Command pickMix, Command pickPouringTime)
        {
            // The main series and the axis title take the theme's background color; the secondary
            // series and its axis are orange, and threshold lines are red.
            var color = ThemeManager.Current.LannelorBackgroundColor;
            return new SensorDataGraphPresenter
            {
                GraphTitle = title,
                PickMixCommand = pickMix,
                PickPouringTimeCommand = pickPouringTime,
                MainSeriesColor = color,
                SecondarySeriesColor = Color.Orange,
                SecondaryYAxisColor = Color.Orange,
                ThresholdColor = Color.Red,
                YAxisTitleColor = color,
                IsSmartRock3Sensor = IsSR3,
                CableLabel = Sensor.CableLabel,
                BodyLabel = Sensor.BodyLabel
            };
        }

        /// <summary>
        /// Shows the stored values, then recalculates strength and maturity from them.
        /// </summary>
        public void UpdateUI()
        {
            if (Presenter?.Detail == null || Sensor == null)
                return;

            // The calculation runs last and is async, so UpdateUI returns before strength and
            // maturity are filled in.
            UpdateTitle();
            UpdateDetail();
            UpdateTemperatureGraph();
            ExecuteCalculationAndUpdateUI();
        }

        /// <summary>
        /// One unit setting picks both units: Fahrenheit gives °F and psi, anything else gives °C
        /// and MPa.
        /// </summary>
        private string TemperatureUnit => AppSettingValues.GetUnit() == UnitType.Fahrenheit ? "°F" : "°C";

        private string StrengthUnit => StringService.GetLocalizedString(AppSettingValues.GetUnit() == UnitType.Fahrenheit ? "all_psi_uppercase" : "all_mpa_uppercase");

        private void UpdateDetail()
        {
            var detail = Presenter.Detail;
            var threshold = Sensor.Threshold;
            var mix = Sensor.Mix;

            detail.LastUpdateString = Sensor.LastUpdateString;
            detail.TemperatureUnitText = TemperatureUnit;
            detail.StrengthUnitText = StrengthUnit;
            // For example "°C·h".
            detail.MaturityUnitText = TemperatureUnit + "·h";
            detail.TemperatureTypeIndex = _temperatureTypeIndex;
            detail.TemperatureTitle = _temperatureTypeIndex == 0 ? Sensor.CableLabel : Sensor.BodyLabel;

            // Index 0 takes the last stored cable temperature and index 1 the last value of
            // LocalHumiditiesData. It is shown with one decimal in the invariant culture, so 21.46
            // becomes "21.5", and as "-" when there are no values.
            var temperatures = _temperatureTypeIndex == 0 ? Sensor.LocalTemperaturesData : Sensor.LocalHumiditiesData;
            detail.LatestTemperature = temperatures != null && temperatures.Count > 0
                ? temperatures.Last().ToString("0.0", CultureInfo.InvariantCulture)
                : "-";

            detail.MixName = mix?.Name ?? StringService.GetLocalizedString("sensor_data_no_mix");
            detail.MixIcon = ResourceManager.GetIconOfMix(mix != null && !mix.IsWithoutCalibration);
            detail.TextSelectedDate = Sensor.LocalPouringTimeString;
            // True only with a mix, a pouring time and a calibrated mix.
            // EvaluateMixAndPourTimeAvailable is checked first, so mix is not null when
            // IsWithoutCalibration is read.
            detail.IsMixAndPouringTimeAvailable = EvaluateMixAndPourTimeAvailable() && !mix.IsWithoutCalibration;
            // These two flags separate an uncalibrated mix that has a pouring time from any mix
            // that has no pouring time.
            detail.IsMixWithoutCalibrationAndPourTime = mix != null && mix.IsWithoutCalibration && Sensor.PouringTimeAt > 0;
            detail.IsMixWithoutPouringTime = mix != null && Sensor.PouringTimeAt == 0;

            detail.ThresholdName = threshold?.Name ?? string.Empty;
            detail.ThresholdTempMinLimit = threshold?.LocalTempLimitLowerString;
            detail.ThresholdTempMaxLimit = threshold?.LocalTempLimitUpperString;
            detail.LabelThresholdMinLimit = threshold?.LocalTempLimitLowerString;
            detail.LabelThresholdMaxLimit = threshold?.LocalTempLimitUpperString;
            detail.SpecifiedStrength = threshold?.LocalStrengthLimitString;
            // A target of 75 becomes "75%"; the text is empty without a threshold or a target.
            detail.TargetStrengthPercentage = threshold?.TargetStrengthPercent != null ? threshold.TargetStrengthPercent + "%" : string.Empty;
            detail.CurrentStrengthPercentage = Sensor.CurrentCableStrengthPercentage + "%";
            detail.GaugeCurrentStrengthPercentage = Sensor.CurrentCableStrengthPercentage;
            detail.EstimatedEndOfLife = Sensor.EstimatedEndOfLifeDays != null ? Sensor.EstimatedEndOfLifeDays.ToString() : string.Empty;
            detail.SignalImage = HasSignal ? ResourceManager.GetIconOfStrongSignal() : ResourceManager.GetIconOfNoSignal();

            // The row indexes match cases 0, 1 and 2 in ClickOnCard. A row without a value gets a
            // title spanning two rows, so the title fills the space of the missing value.
            detail.SensorSettingsList = new ObservableCollection<SensorSettings>
            {
                new SensorSettings { Index = 0, TitleText = StringService.GetLocalizedString("new_sensor_set_mix"), ValueText = mix?.Name, TitleRowSpan = mix == null ? 2 : 1 },
                new SensorSettings { Index = 1, TitleText = StringService.GetLocalizedString("new_sensor_set_pouring_time"), ValueText = Sensor.PouringTimeAt > 0 ? Sensor.LocalPouringTimeString : null, TitleRowSpan = Sensor.PouringTimeAt > 0 ? 1 : 2 },
                new SensorSettings { Index = 2, TitleText = StringService.GetLocalizedString("new_sensor_set_threshold"), ValueText = threshold?.Name, TitleRowSpan = threshold == null ? 2 : 1 }
            };
        }

        /// <summary>
        /// Cable (and, for SR3 sensors, body) temperature over time, with the threshold limits and
        /// the pouring time marked.
        /// </summary>
        private void UpdateTemperatureGraph()
        {
            var graph = Presenter.TemperatureGraph;
            var temperatures = Sensor.LocalTemperaturesData;
            graph.YAxisTitleMain = StringService.GetLocalizedString("all_temperature_capital") + " (" + TemperatureUnit + ")";
            // When there are no stored temperatures the graph is hidden and nothing else is
            // changed.
            graph.IsVisibleGraph = temperatures != null && temperatures.Count > 0;
            if (!graph.IsVisibleGraph)
                return;

            var threshold = Sensor.Threshold;
            // The same temperature unit labels both series. LocalHumiditiesData is passed as the
            // second series, and the threshold limits as the lower and upper bounds.
            var displayed = ViewSensorHelper.GetDisplayedGraphData(temperatures, Sensor.LocalStartTime, Sensor.LogInterval, TemperatureUnit,
                threshold?.LocalTempLimitLower, threshold?.LocalTempLimitUpper, Sensor.LocalHumiditiesData, TemperatureUnit);
            ShowGraphData(graph, displayed);

            // A missing limit hides its line; its start then falls back to 0.
            graph.IsVisibleHorizontalStripLineLowerMain = threshold?.LocalTempLimitLower != null;
            graph.IsVisibleHorizontalStripLineUpperMain = threshold?.LocalTempLimitUpper != null;
            graph.HorizontalStripLineLowerStartMain = threshold?.LocalTempLimitLower ?? 0;
            graph.HorizontalStripLineUpperStartMain = threshold?.LocalTempLimitUpper ?? 0;
            graph.HorizontalStripLineLowerTextMain = threshold?.LocalTempLimitLowerString;
            graph.HorizontalStripLineUpperTextMain = threshold?.LocalTempLimitUpperString;
            graph.SetHorizontalStripLineWidthMain();
            ShowPouringTime(graph);
            // The temperature graph needs neither a mix nor a pouring time, so its prompts are
            // always off.
            graph.IsVisibleSetTime = false;
            graph.IsVisibleSetMix = false;
        }

        private void ShowGraphData(SensorDataGraphPresenter graph, DisplayedGraph displayed)
        {
            // Null series become empty collections, so the bindings never receive null.
            graph.DataPointsMain = new ObservableCollection<ChartDataModel>(displayed.ChartDataMain ?? new List<ChartDataModel>());
            graph.DataPointsSecondary = new ObservableCollection<ChartDataModel>(displayed.ChartDataSecondary ?? new List<ChartDataModel>());
            // The secondary (humidity) series is EvraVel's; an SR3's body line is dataSeriesBody.
            graph.IsVisibleDataPointsSecondary = GlobalValues.App == AppType.EvraVel && graph.DataPointsSecondary.Count > 0;
            graph.YAxisMinimum = displayed.YAxisMinimum;
            graph.YAxisMaximum = displayed.YAxisMaximum;
        }

        /// <summary>
        /// A thin vertical line at the pouring time.
        /// </summary>
        private void ShowPouringTime(SensorDataGraphPresenter graph)
        {
            // A PouringTimeAt of 0 means there is no pouring time; the line is then hidden and the
            // date is DateTime's default.
            bool hasPouringTime = Sensor.PouringTimeAt > 0;
            graph.IsVisibleVerticalStripLine = hasPouringTime;
            graph.PouringTimeDate = hasPouringTime ? Sensor.LocalPouringTime : default(DateTime);
            graph.TextSelectedDate = Sensor.LocalPouringTimeString;
            if (hasPouringTime)
            {
                graph.VerticalStripLineStart = Sensor.LocalPouringTime;
                // The line is a tenth of the log interval wide, with the interval taken as minutes
                // and raised to at least 1: an interval of 15 gives 1.5 minutes, and 0 gives 0.1.
                graph.VerticalStripLineEnd = Sensor.LocalPouringTime.AddMinutes(Math.Max(1, Sensor.LogInterval) / 10.0);
                graph.VerticalStripLineText = StringService.GetLocalizedString("tooltip_time_pouring");
                graph.VerticalStripLineWidth = 1;
            }
        }

        /// <summary>
        /// Strength and maturity come from the calculation over the stored temperatures; they need
        /// a mix and a pouring time, which the graphs offer to set otherwise.
        /// </summary>
        private async void ExecuteCalculationAndUpdateUI()
        {
            // Read once, so the data check and the calculation use the same sensor.
            var sensor = Sensor;
            if (sensor == null || !sensor.HasData)
            {
                ShowCalculation(null);
                return;
            }

            // A true flag asks for the body-temperature results. The result is passed to the main
            // thread before it touches bound properties.
            var result = await SensorCalculationTaskManager.ExecuteCalculation(sensor.UUID, _temperatureTypeIndex == 1);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ShowCalculation(result));
        }

        private void ShowCalculation(SensorCalculationTaskResult result)
        {
            if (Presenter?.Detail == null)
                return;

            _lastResult = result;
            var detail = Presenter.Detail;
            // Index 1 selects the body-temperature strength and maturity; the minimum and maximum
            // temperature and humidity fields do not depend on it.
            bool body = _temperatureTypeIndex == 1;
            if (result != null)
            {
                detail.MinimumTemperature = result.MinimumTemperatureString;
                detail.MaximumTemperature = result.MaximumTemperatureString;
                detail.IsMinimumTemperatureLimitReached = result.IsMinimumTemperatureLimitReached;
                detail.IsMaximumTemperatureLimitReached = result.IsMaximumTemperatureLimitReached;
                detail.IsMinWarningIconDisplayed = result.IsMinimumTemperatureLimitReached;
                detail.IsMaxWarningIconDisplayed = result.IsMaximumTemperatureLimitReached;
                detail.MinimumHumidity = result.MinimumHumidityString;
                detail.MaximumHumidity = result.MaximumHumidityString;
                detail.IsMinimumHumidityLimitReached = result.IsMinimumHumidityLimitReached;
                detail.Maturity = body ? result.BodyTempMaturityString : result.MaturityString;
                detail.Strength = body ? result.BodyTempStrengthString : result.StrengthString;
                detail.IsStrengthLimitReached = result.IsStrengthLimitReached;
            }
            else
            {
                detail.MinimumTemperature = "-";
                detail.MaximumTemperature = "-";
                detail.Maturity = "-";
                detail.Strength = "-";
            }
            // The strength text turns the theme color once the strength limit is reached, and gray
            // before that.
            detail.ColorStrength = detail.IsStrengthLimitReached ? ThemeManager.Current.LannelorBackgroundColor : Color.Gray;

            // A null result passes null points, which hides both calculated graphs.
            ShowCalculatedGraph(Presenter.StrenthGraph, body ? result?.DataBodyTempStrength : result?.DataStrength,
                StringService.GetLocalizedString("all_strength_capital") + " (" + StrengthUnit + ")", StrengthUnit, Sensor.Threshold?.LocalStrengthLimit);
            ShowCalculatedGraph(Presenter.MaturityGraph, body ? result?.DataBodyTempMaturity : result?.DataMaturity,
                StringService.GetLocalizedString("all_maturity_capital") + " (" + TemperatureUnit + "·h)", TemperatureUnit + "·h", Sensor.Threshold?.LocalMaturityLimit);
        }

        private void ShowCalculatedGraph(SensorDataGraphPresenter graph, List<float> points, string title, string unit, double? limit)
        {
            if (graph == null)
                return;

            var mix = Sensor.Mix;
            graph.YAxisTitleMain = title;
            graph.MixName = mix?.Name;
            graph.MixIcon = ResourceManager.GetIconOfMix(mix != null && !mix.IsWithoutCalibration);
            // Without a mix the graph offers "set mix"; with a mix but no pouring time it offers
            // "set time".
            graph.IsVisibleSetMix = mix == null;
            graph.IsVisibleSetTime = mix != null && Sensor.PouringTimeAt == 0;
            graph.IsVisibleMixWithoutCalibration = mix != null && mix.IsWithoutCalibration;
            graph.IsVisibleMixWithoutPouringTime = mix != null && Sensor.PouringTimeAt == 0;

            // NaN and infinite values from the calculation are dropped before drawing.
            var values = points?.Where(p => !float.IsNaN(p) && !float.IsInfinity(p)).ToList();
            // Drawn only with a mix, a pouring time and at least one finite value; otherwise the
            // old points are cleared.
            graph.IsVisibleGraph = EvaluateMixAndPourTimeAvailable() && values != null && values.Count > 0;
            if (!graph.IsVisibleGraph)
            {
                graph.DataPointsMain = new ObservableCollection<ChartDataModel>();
                return;
            }

            // The calculated series starts at the pouring time.
            var displayed = ViewSensorHelper.GetDisplayedGraphData(values, Sensor.LocalPouringTime, Sensor.LogInterval, unit, null, limit);
            ShowGraphData(graph, displayed);
            graph.IsVisibleHorizontalStripLineUpperMain = limit != null;
            graph.HorizontalStripLineUpperStartMain = limit ?? 0;
            // A limit of 32.46 is labelled "32.5", and 30 is labelled "30".
            graph.HorizontalStripLineUpperTextMain = limit?.ToString("0.#", CultureInfo.InvariantCulture);
            graph.SetHorizontalStripLineWidthMain();
            ShowPouringTime(graph);
        }

        public bool EvaluateMixAndPourTimeAvailable()
        {
            return Sensor?.Mix != null && Sensor.PouringTimeAt > 0;
        }
        #endregion

        #region Download
        /// <summary>
        /// Downloads the readings logged since the last download, then shows them. The progress
        /// dialog offers working offline, cancelling or reconnecting.
        /// </summary>
        private async void DownloadDataAsync()
        {
            // A second call during a download does nothing, so Reconnect cannot start two
            // downloads at once.
            if (_isDownloading || Device == null || Sensor == null)
                return;

            _isDownloading = true;
            // Cleared so that a cancel from an earlier download does not suppress this one.
            IsCancellationRequested = false;
            Presenter?.DisplayDownloadingProgressDialog(Device, Sensor.HasData, string.Empty, Booster);

            // Device characteristics already stored on the sensor are passed along with the
            // download; LogInterval goes as text.
            var characteristics = new Dictionary<string, string>
            {
                { "ModelNumber", Sensor.ModelNumber },
                { "FirmwareVersion", Sensor.FirmwareVersion },
                { "HardwareVersion", Sensor.HardwareVersion },
                { "LogInterval", Sensor.LogInterval.ToString() }
            };
            // True when the readings were downloaded and saved.
            bool downloaded = await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(Sensor.UUID, Device, Booster, "", characteristics);
            // Cleared before the cancel check, so a cancelled download does not block the next
            // one.
            _isDownloading = false;

            // A cancel during the wait leaves the page untouched, because the cancel path has
            // already hidden the dialog.
            if (IsCancellationRequested)
                return;

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // On failure nothing here closes the progress dialog.
                if (downloaded)
                {
                    Presenter?.HideDownloadProgressDialog();
                    UpdateUI();
                    // The AI check runs after the new readings have been saved and shown.
                    CheckAIPouringTime();
                }
            });
        }

        public void Reconnect()
        {
            // Does nothing while a download is running.
            DownloadDataAsync();
        }

        /// <summary>
        /// Works from the stored readings. A sensor without any has nothing to show.
        /// </summary>
        public void OffLine()
        {
            Presenter?.HideDownloadProgressDialog();
            if (Presenter?.Detail != null)
            {
                Presenter.Detail.LastUpdateString = Sensor?.LastUpdateString;
            }
            // A sensor without stored data gets a short toast and no AI check; the dialog has
            // already been hidden.
            if (Sensor != null && !Sensor.HasData)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Title = StringService.GetLocalizedString("sensor_nodata_title"),
                    Text = StringService.GetLocalizedString("sensor_nodata_message"),
                    Code = (int)MessageCodeType.SensorNoData,
                    Type = MessageType.ToastShort
                });
                return;
            }
            CheckAIPouringTime();
        }

        /// <summary>
        /// Cancelling the download leaves the page.
        /// </summary>
        public void Cancel()
        {
            // Set before the dialog is hidden, so a download that is still running ignores its
            // result.
            IsCancellationRequested = true;
            Presenter?.HideDownloadProgressDialog();
            Router?.RouteBack();
        }

        public void CancelSensorConnection()
        {
            if (_isDownloading)
            {
                // Only an active download is flagged and has its connection cancelled. The dialog
                // is hidden either way, and unlike Cancel the page stays open.
                IsCancellationRequested = true;
                BLEDataDowloadingTaskManager.CancelConnectSensor();
            }
            Presenter?.HideDownloadProgressDialog();
        }

        private void CheckAIPouringTime()
        {
            // No AI pouring-time check in View mode or when AI is switched off in the app
            // properties.
            if (Sensor == null || OpenFor == OpenType.View || !AppProperties.Instance().IsAIEnabled)
                return;
            AIDetectPourtingTimeTaskManager.CheckAIPouringTime(Sensor.UUID);
        }

        public void CancelAICheck()
        {
            AIDetectPourtingTimeTaskManager.CancelCheckAIPouringTime();
        }

        public void AttachSensorDownloadCompleteHandler()
        {
            // Pairs with DetachSensorDownloadCompleteHandler, which passes null.
            BLEDataDowloadingTaskManager.SetOnSensorDataDownloadCompleteHandler(OnSensorDownloadComplete);
        }

        public void DetachSensorDownloadCompleteHandler()
        {
            BLEDataDowloadingTaskManager.SetOnSensorDataDownloadCompleteHandler(null);
        }

        /// <summary>
        /// A download of this sensor finished elsewhere (for example the list's menu); its data is
        /// shown again.
        /// </summary>
        private void OnSensorDownloadComplete(string sensorUUID, bool isSuccessful)
        {
            // Failures and downloads of other sensors are ignored; the refresh runs on the main
            // thread.
            if (isSuccessful && sensorUUID == Sensor?.UUID)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(UpdateUI);
            }
        }
        #endregion

        #region Subscriptions
        public void SubscribeSensorPropertiesUpdate()
        {
            // A repeat call while already subscribed is ignored.
            if (Sensor == null || _isSensorSubscribed)
                return;
            Sensor.PropertyChanged += Sensor_PropertyChanged;
            _isSensorSubscribed = true;
        }

        public Task UnsubscribeSensorPropertiesUpdate()
        {
            if (Sensor != null && _isSensorSubscribed)
            {
                Sensor.PropertyChanged -= Sensor_PropertyChanged;
            }
            // The flag is cleared even without a sensor, so a later subscribe can attach again. A
            // completed task is returned to fit the Task signature.
            _isSensorSubscribed = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Edits of the sensor (here, in the form or by a sync) show at once.
        /// </summary>
        private void Sensor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged can arrive on any thread, so each case only schedules its work on
            // the main thread.
            switch (e.PropertyName)
            {
                case nameof(Sensor.Name):
                case nameof(Sensor.CableName):
                case nameof(Sensor.BodyName):
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateTitle();
                        if (Presenter?.Detail != null)
                        {
                            // The segment labels are rebuilt as a new list so the binding sees the
                            // change, and "body_cable_label_changed" tells other listeners that
                            // the labels changed.
                            Presenter.Detail.TemperatureType = new List<string> { Sensor.TruncatedCableLabel, Sensor.TruncatedBodyLabel };
                        }
                        MessagingCenter.Send(this, "body_cable_label_changed");
                    });
                    break;
                case nameof(Sensor.Image):
                case nameof(Sensor.ImageLink):
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(LoadPhoto);
                    break;
                // Edits and new data redraw the whole page.
                case nameof(Sensor.EditedAt):
                case nameof(Sensor.DataUpdatedAt):
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(UpdateUI);
                    break;
            }
        }

        public void SubscribeDevicePropertiesUpdate()
        {
            if (Device == null || _isDeviceSubscribed)
                return;
            Device.PropertyChanged += Device_PropertyChanged;
            _isDeviceSubscribed = true;
        }

        public void UnsubscribeDevicePropertiesUpdate()
        {
            if (Device != null && _isDeviceSubscribed)
            {
                Device.PropertyChanged -= Device_PropertyChanged;
            }
            _isDeviceSubscribed = false;
        }

        /// <summary>
        /// The live temperature of a connected sensor replaces the latest stored one.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Live readings are shown only in the cable view; in the body view, and for other
            // properties, the change is ignored.
            if (e.PropertyName != nameof(SmartSensorDevice.Temperature) || Presenter?.Detail == null || _temperatureTypeIndex != 0)
                return;

            double temperature = Device.Temperature;
            if (AppSettingValues.GetUnit() == UnitType.Fahrenheit)
            {
                // The device temperature is taken as Celsius, so 20 is shown as 68.0 in
                // Fahrenheit. A null conversion keeps the Celsius value.
                temperature = Equation.ConvertCelsiusToFahrenheit(temperature) ?? temperature;
            }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                Presenter.Detail.LatestTemperature = temperature.ToString("0.0", CultureInfo.InvariantCulture));
        }

        public void SubscribeDeviceStateUpdate()
        {
            if (Device == null || _isDeviceStateSubscribed)
                return;
            Device.DeviceStateChanged += Device_DeviceStateChanged;
            _isDeviceStateSubscribed = true;
            // Subscribing to state also subscribes to properties, but UnsubscribeDeviceStateUpdate
            // does not undo that, so UnsubscribeDevicePropertiesUpdate must be called as well.
            SubscribeDevicePropertiesUpdate();
        }

        public void UnsubscribeDeviceStateUpdate()
        {
            if (Device != null && _isDeviceStateSubscribed)
            {
                Device.DeviceStateChanged -= Device_DeviceStateChanged;
            }
            _isDeviceStateSubscribed = false;
        }

        /// <summary>
        /// A lost connection leaves the data shown as it is, without the live signal.
        /// </summary>
        private void Device_DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            // Only a drop is handled here; a reconnection does not set HasSignal back.
            if (e.deviceState == DeviceState.Disconnected || e.deviceState == DeviceState.ConnectionLost)
            {
                // Cleared at once, so a later LoadData does not try to download.
                HasSignal = false;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    if (Presenter?.Detail != null)
                    {
                        Presenter.Detail.SignalImage = ResourceManager.GetIconOfNoSignal();
                    }
                });
            }
        }
        #endregion

        #region Tabs
        /// <summary>
        /// Both this method and OnCarouselPositionChanged show the tab and mark a graph as seen.
        /// </summary>
        public void SwitchTabView(int v)
        {
            Presenter?.DisplayTabView(v);
            MarkGraphSeen(v);
        }

        public void OnCarouselPositionChanged(int position)
        {
            Presenter?.DisplayTabView(position);
            MarkGraphSeen(position);
        }

        /// <summary>
        /// Looking at a graph is remembered on the sensor.
        /// </summary>
        private void MarkGraphSeen(int tab)
        {
            // Only the graph tabs count, and only once per sensor; the overview and photo tabs
            // leave the flag alone.
            if (Sensor == null || Sensor.IsGraphSeen || tab < ViewSensorDataPresenter.TemperatureTab || tab > ViewSensorDataPresenter.MaturityTab)
                return;

            // Update, the change and the commit are held under the shared database lock, so other
            // threads do not interleave with this transaction.
            lock (ThreadResourceManager.DBLocker)
            {
                // The flag is set only after Update succeeds, and is then committed.
                if (_dbwork.Update(Sensor, false))
                {
                    Sensor.IsGraphSeen = true;
                    _dbwork.CommitTransaction();
                }
            }
            if (Presenter != null)
            {
                Presenter.IsGraphSeen = true;
            }
        }

        public void TemperatureTypeChanged(int index)
        {
            // Only 0 and 1 are valid, and picking the current index again does nothing.
            if (index < 0 || index > 1 || index == _temperatureTypeIndex)
                return;
            _temperatureTypeIndex = index;
            // Only the overview and the calculated graphs follow the index; the temperature graph
            // draws both series and is not redrawn.
            UpdateDetail();
            ExecuteCalculationAndUpdateUI();
        }

        /// <summary>
        /// Taps on the overview: a value card ("TemperatureCard", "StrengthCard", "MaturityCard")
        /// opens its graph; a setting row (its index: 0 mix, 1 pouring time, 2 threshold) opens
        /// its picker.
        /// </summary>
        private void ClickOnCard(object parameter)
        {
            // Card names arrive as strings and setting rows as boxed ints; any other parameter,
            // such as the string "0", matches nothing.
            switch (parameter)
            {
                case "TemperatureCard":
                    SwitchTabView(ViewSensorDataPresenter.TemperatureTab);
                    break;
                case "StrengthCard":
                    SwitchTabView(ViewSensorDataPresenter.StrengthTab);
                    break;
                case "MaturityCard":
                    SwitchTabView(ViewSensorDataPresenter.MaturityTab);
                    break;
                case 0:
                    PickMix();
                    break;
                case 1:
                    PickPouringTime();
                    break;
                case 2:
                    SetThreshold();
                    break;
            }
        }
        #endregion

        #region Mix, threshold and pouring time
        private bool CanEdit()
        {
            // These refusals are silent, while the demo and read-only cases below show a message.
            if (OpenFor == OpenType.View || !Account.Current.EditGranted)
                return false;

            var project = Project;
            // A missing project counts as neither demo, read-only nor archived, so editing is
            // allowed.
            if (project?.IsDemo ?? false)
            {
                Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), project.Name));
                return false;
            }
            if (project?.IsReadOnly ?? false)
            {
                if (GlobalValues.App == AppType.LannelorScan)
                {
                    // One app type offers to request access instead of showing a plain alert. The
                    // dialog runs on the main thread, and CanEdit returns false without waiting
                    // for the answer.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        var cancel = await Dialog.ConfirmAsync(null,
                            StringService.GetLocalizedString("all_template_msg_project_read_only_request_access"),
                            StringService.GetLocalizedString("all_cancel_capital"),
                            StringService.GetLocalizedString("all_request_access"));
                        // A false answer from ConfirmAsync routes to the access request for this
                        // project.
                        if (!cancel)
                        {
                            Router?.RouteToRequestAccess(new EditProfileInteractor
                            {
                                Project = project,
                                IsRequestProjectAccess = true
                            });
                        }
                    });
                }
                else
                {
                    Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_project_read_only"), project.Name));
                }
                return false;
            }
            // An archived project refuses editing without a message.
            return !(project?.IsArchived ?? false);
        }

        public void PickMix()
        {
            if (!CanEdit())
                return;

            if (GlobalValues.App == AppType.LannelorScan)
            {
                // Seeded with the current mix, so the picker shows it as selected.
                var nextDataStore = new ListUnifiedMixesInteractor
                {
                    OpenFor = OpenType.Selection,
                    SelectedConcreteMix = Sensor.Mix
                };
                // The handler removes itself on the first property change of the picker's store
                // and saves that store's mix, so the store must raise a change only when a mix is
                // picked.
                MixPickedEventHandler = (sender, e) =>
                {
                    nextDataStore.PropertyChanged -= MixPickedEventHandler;
                    SaveMix(nextDataStore.SelectedConcreteMix);
                };
                nextDataStore.PropertyChanged += MixPickedEventHandler;
                Router?.RouteToUnifiedMixes(nextDataStore);
            }
            else
            {
                var nextDataStore = new ListSCMixesInteractor
                {
                    OpenFor = OpenType.Selection,
                    SelectedConcreteMix = Sensor.Mix
                };
                MixPickedEventHandler = (sender, e) =>
                {
                    nextDataStore.PropertyChanged -= MixPickedEventHandler;
                    SaveMix(nextDataStore.SelectedConcreteMix);
                };
                nextDataStore.PropertyChanged += MixPickedEventHandler;
                Router?.RouteToSCMixes(nextDataStore);
            }
        }

        private void SaveMix(ConcreteMix mix)
        {
            SaveSensor(sensor =>
            {
                sensor.Mix = mix;
                // The inheritance value is stored as the text "0".
                sensor.Mix_Inheritance = 0.ToString();
            });
            Presenter?.DisplaySuccess(StringService.GetLocalizedString("mix_updated_success_text"));
        }

        public void SetThreshold()
        {
            if (!CanEdit())
                return;

            var nextDataStore = new ListThresholdsInteractor
            {
                OpenFor = OpenType.Selection,
                SelectedThreshold = Sensor.Threshold
            };
            // Same one-shot pattern as the mix picker: the first change of the threshold store
            // saves its SelectedThreshold.
            ThresholdPickedEventHandler = (sender, e) =>
            {
                nextDataStore.PropertyChanged -= ThresholdPickedEventHandler;
                SaveSensor(sensor =>
                {
                    sensor.Threshold = nextDataStore.SelectedThreshold;
                    sensor.Threshold_Inheritance = 0.ToString();
                });
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("threshold_updated_success_text"));
            };
            nextDataStore.PropertyChanged += ThresholdPickedEventHandler;
            Router?.RouteToThresholdList(nextDataStore);
        }

        /// <summary>
        /// The pouring time lies after the first reading at the earliest.
        /// </summary>
        public void PickPouringTime()
        {
            if (!CanEdit())
                return;

            // Without a start time the earliest date is 30 days before now; the picker opens on
            // the stored pouring time, or on now if there is none.
            var minimum = Sensor.StartTimeAt > 0 ? Sensor.LocalStartTime : DateTime.Now.AddDays(-30);
            var selected = Sensor.PouringTimeAt > 0 ? Sensor.LocalPouringTime : DateTime.Now;
            // Not awaited, so PickPouringTime returns while the picker is still open.
            Presenter?.DisplayDateTimePickerAsync(selected, minimum);
        }

        public void SetSelectedPouringTime(DateTime? pouringDateTime)
        {
            SaveSensor(sensor =>
            {
                // A null choice stores DateTime's default value.
                sensor.LocalPouringTime = pouringDateTime ?? default(DateTime);
                // A pouring time set by hand replaces any suggestion.
                sensor.IsAIIgnored = true;
            });
        }

        /// <summary>
        /// Saves a change of the sensor and shows the data again.
        /// </summary>
        private void SaveSensor(Action<Sensor> change)
        {
            bool saved = false;
            lock (ThreadResourceManager.DBLocker)
            {
                // The change is made only when Update succeeds, inside the lock, and is stamped
                // with the UTC time in seconds before the commit.
                if (_dbwork.Update(Sensor, false))
                {
                    change(Sensor);
                    Sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    saved = _dbwork.CommitTransaction();
                }
            }
            // The change has already reached the in-memory sensor; the page and the sensor list
            // are refreshed only when the commit succeeds.
            if (saved)
            {
                UpdateUI();
                NotifySensorListSceneToUpdate();
            }
        }
        #endregion

        #region Photo
        public void SetPhoto()
        {
            if (!CanEdit())
                return;

            // Removing first keeps the shared picker from holding this handler twice when the
            // photo action is tapped again.
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            ImagePicker.Instance().ImagePicked += ImagePicker_ImagePicked;
            Presenter?.DisplayImagePicker();
        }

        private void ImagePicker_ImagePicked(object sender, ImagePickedEventArgs e)
        {
            // Detached on the first result, so only one pick is handled per SetPhoto.
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            if (e.IsToDelete)
            {
                // Deleting clears both the local image and the link.
                SaveSensor(sensor =>
                {
                    sensor.Image = null;
                    sensor.ImageLink = null;
                });
            }
            else if (e.ImageBytes != null)
            {
                // A new image gets a fresh GUID and the current UTC time in seconds. It is saved
                // on the sensor first, and Sensor.Image is then uploaded.
                var image = new LocalImage
                {
                    UUID = Guid.NewGuid().ToString(),
                    ImageBytes = e.ImageBytes,
                    CreatedAt = DateTimeTool.GetUTCDateTimeStampInSecond()
                };
                SaveSensor(sensor => sensor.Image = image);
                AzureImageUpladingTaskManager.UploadImage(Sensor.Image, true);
            }
            // Runs for every result, including one that has neither a delete request nor bytes.
            LoadPhoto();
        }

        private void LoadPhoto()
        {
            var photo = Presenter?.Photo;
            if (photo == null || Sensor == null)
                return;

            // Local bytes take precedence over the stored link; with neither, the photo page shows
            // no image.
            var bytes = Sensor.Image?.ImageBytes;
            if (bytes != null && bytes.Length > 0)
            {
                // The factory opens a new stream over the bytes each time the image source is
                // read.
                photo.ImageIcon = ImageSource.FromStream(() => new MemoryStream(bytes));
                photo.IsVisibleImage = true;
            }
            else if (!string.IsNullOrEmpty(Sensor.ImageLink))
            {
                // The link is turned into a full URI by GetAzureImageURI before it is loaded.
                photo.ImageIcon = ImageSource.FromUri(new Uri(Core.Utility.Properties.PropertyGenerator.GetAzureImageURI(Sensor.ImageLink)));
                photo.IsVisibleImage = true;
            }
            else
            {
                photo.ImageIcon = null;
                photo.IsVisibleImage = false;
            }
        }
        #endregion

        #region More
        /// <summary>
        /// The sensor menu: edit, update the data, send a report, delete; by permission.
        /// </summary>
        public void ClickOnMore()
        {
            if (Sensor == null)
                return;

            // The menu order is edit, update data, report, delete, with Code values 1, none, 0 and
            // 2. The report is always offered.
            var menus = new List<ImageMenuItem>();
            if (OpenFor != OpenType.View && Account.Current.EditGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => Router?.RouteToNewSensor(new NewSensorInteractor
                    {
                        Sensor = Sensor,
                        OpenFor = OpenType.Edit
                    })),
                    Code = 1
                });
            }
            // Updating needs a device and the connect permission, and it reuses Reconnect, which
            // does nothing while a download is running.
            if (OpenFor != OpenType.View && Device != null && Account.Current.AppConnectGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "update_sensor.png",
                    Title = StringService.GetLocalizedString("update_sensor_data_text"),
                    Command = new Command(Reconnect)
                });
            }
            menus.Add(new ImageMenuItem
            {
                Image = "menu_generatereport.png",
                Title = StringService.GetLocalizedString("sensor_data_send_report"),
                Command = new Command(async () => await SendReportTaskManager.SendSensorReportAsync(Sensor)),
                Code = 0
            });
            if (OpenFor != OpenType.View && Account.Current.EditGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () => await DeleteAsync()),
                    Code = 2
                });
            }
            Presenter?.DisplayMoreMenu(Sensor.Name, menus);
        }

        private async Task DeleteAsync()
        {
            // Permissions are checked again at delete time, with CanEdit's messages.
            if (!CanEdit() || Presenter == null)
                return;

            // Only a confirmed dialog leads to MarkDeleted on the sensor, after which the page
            // closes.
            if (await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_delete") + " " + Sensor.Name))
            {
                _dbwork.MarkDeleted(Sensor);
                Router?.RouteBack();
            }
        }
        #endregion
    }
}
