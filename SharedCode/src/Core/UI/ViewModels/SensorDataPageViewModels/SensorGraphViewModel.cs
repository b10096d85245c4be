/*
 * Drives one sensor chart: the constructor sets axis titles, colours, strip-line texts and units
 * for the chosen ChartType, then derives the pouring-time strip and threshold lines from the
 * sensor. SensorPropertyChanged replays those steps on the UI thread when the sensor's threshold,
 * mix or times change. OnDataSet turns the sensor's samples into timestamped chart points, with
 * one point every LogInterval minutes from the start time. When any main value reaches 1000, it
 * divides the plotted values by 1000. UpdateYzoom sets the Y range from the stored plotted values
 * plus any thresholds, so it has nothing to work on until OnDataSet has filled that store.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Core.UI.ViewModels.SensorDataPageViewModels
{
    public class SensorGraphViewModel : ChartGraphViewModel
    {
        /// <summary>
        /// Source of every series, threshold and time shown; read again on each property change.
        /// </summary>
        private Sensor _sensor;
        
        /// <summary>
        /// Plotted (possibly divided by 1000) main Y values kept for UpdateYzoom; refilled on every
        /// OnDataSet.
        /// </summary>
        private List<float> _dataMainForGetMaxAndMin = new List<float>();
        private List<float> _secondarydataForGetMaxAndMin = new List<float>();
        /// <summary>
        /// Set by OnDataSet, and UpdateYzoom uses it to scale thresholds into the same units as the
        /// plotted data.
        /// </summary>
        private bool _isMaxOverthousand = false;

        /// <summary>
        /// chartType defaults to Temperature; any type not listed in the switch keeps the base
        /// class label defaults.
        /// </summary>
        public SensorGraphViewModel(Sensor sensor, ChartType chartType = ChartType.Temperature)
        {
            _sensor = sensor;
            ConcreteMix concreteMix = _sensor.Mix;
            SelectedMix = concreteMix;
            SelectedDate = _sensor.LocalPouringTime;
            // If mix == null, use default.
            MixIcon = concreteMix == null ? ImageSource.FromFile("all_mixtruckicon.png") :
                concreteMix.MethodType == MethodType.EA ? ImageSource.FromFile("all_truckEAicon.png") :
                ImageSource.FromFile("all_truckTTFicon.png");
            // Only Temperature gets an upper strip-line text; Strength and Humidity set only the
            // lower one, and Maturity and TemperatureHumidity set neither.
            switch (chartType)
            {
                case ChartType.Temperature:
                    YAxisTitleMain = YAxisTitleTemperature;
                    YAxisTitleColor = GlobalValues.App == AppType.EvraVel ? Color.Red : Color.Black;
                    HorizontalStripLineUpperTextMain = StringService.GetLocalizedString("temperaturegraph_upperlimit");
                    HorizontalStripLineLowerTextMain = StringService.GetLocalizedString("temperaturegraph_lowerlimit");
                    GraphTitle = StringService.GetLocalizedString("all_temperature_uppercase");
                    // Unit text follows the app's unit setting and is wrapped in parentheses,
                    // unlike the maturity units below.
                    DataUnitMain = AppSettingValues.GetUnit() == UnitType.Celcius ? "(" + StringService.GetLocalizedString("all_c_uppercase") + ")"
                        : "(" + StringService.GetLocalizedString("all_f_uppercase") + ")";
                    break;
                case ChartType.Maturity:
                    YAxisTitleMain = YAxisTitleMaturity;
                    YAxisTitleColor = Color.Black;
                    GraphTitle = StringService.GetLocalizedString("all_maturity_uppercase");
                    // A TTF mix gives degree-based maturity units chosen by the Celsius or
                    // Fahrenheit setting; an EA mix or no mix shows days.
                    DataUnitMain = concreteMix != null && concreteMix.MethodType == MethodType.TTF ? AppSettingValues.GetUnit() == UnitType.Celcius ? 
                            StringService.GetLocalizedString("all_maturity_c_uppercase_units") : 
                            StringService.GetLocalizedString("all_maturity_f_uppercase_units") : StringService.GetLocalizedString("all_days_uppercase");                    
                    break;
                case ChartType.Strength:
                    YAxisTitleMain = YAxisTitleStrength;
                    YAxisTitleColor = Color.Black;
                    HorizontalStripLineLowerTextMain = StringService.GetLocalizedString("strengthgraph_strengthlimit");                    
                    GraphTitle = StringService.GetLocalizedString("all_strength_uppercase");
                    DataUnitMain = AppSettingValues.GetUnit() == UnitType.Celcius ? "(" + StringService.GetLocalizedString("all_mpa_uppercase") + ")"
                        : "(" + StringService.GetLocalizedString("all_psi_uppercase") + ")";
                    break;
                case ChartType.Humidity:
                    YAxisTitleMain = YAxisTitleHumidity;
                    YAxisTitleColor = GlobalValues.App == AppType.EvraVel ? Color.Blue : Color.Black;
                    HorizontalStripLineLowerTextMain = StringService.GetLocalizedString("humiditygraph_humiditylimit");
                    GraphTitle = StringService.GetLocalizedString("all_humidity_uppercase");
                    DataUnitMain = StringService.GetLocalizedString("unit_humiditygraph");
                    break;
                case ChartType.TemperatureHumidity:
                    YAxisTitleMain = YAxisTitleTemperature;
                    YAxisTitleColor = Color.Red;
                    GraphTitle = StringService.GetLocalizedString("all_temperatureandhumidity_uppercase");
                    DataUnitMain = AppSettingValues.GetUnit() == UnitType.Celcius ? "(" + StringService.GetLocalizedString("all_c_uppercase") + ")"
                        : "(" + StringService.GetLocalizedString("all_f_uppercase") + ")";
                    DataUnitSecondary = StringService.GetLocalizedString("unit_humiditygraph");
                    break;

            };
            // Assigned after the switch but before OnThresholdSet, which switches on this property
            // and would otherwise see its default.
            ChartType = chartType;
            // Initial guess only; OnDataSet later sets this from whether any secondary points were
            // built.
            IsVisibleDataPointsSecondary = chartType == ChartType.TemperatureHumidity;
            if (GlobalValues.App == AppType.EvraVel)
            {
                // For the app type checked here, humidity charts are drawn blue and all others
                // red; other apps use the shared base colour.
                MainSeriesColor = ChartType == ChartType.Humidity ? Color.Blue : Color.Red;
            }
            else
            {
                MainSeriesColor = GTColor.getLannelorBaseColor();
            }

            // The secondary axis is always styled as humidity, since the combined
            // temperature-humidity chart is the one that shows it.
            SecondaryYAxisColor = Color.Blue;
            SecondaryYAxisTitle = StringService.GetLocalizedString("yaxistitle_humiditygraph");
            SecondarySeriesColor = Color.Blue;
            OnPouringTimeSet();
            OnThresholdSet();
        }

        
        /// <summary>
        /// Matches PropertyChangedEventHandler for the sensor; each recognised property name queues
        /// its update on the UI thread, and unrecognised names are ignored.
        /// </summary>
        public void SensorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Threshold"))
            {                
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnThresholdSet();
                });
            }
            else if (e.PropertyName.Equals("Mix"))
            {                
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Only the maturity chart's unit depends on the mix, using the same
                    // TTF/Celsius rule as the constructor.
                    SelectedMix = _sensor.Mix;
                    if (ChartType == ChartType.Maturity)
                    {
                        DataUnitMain = _sensor.Mix != null && _sensor.Mix.MethodType == MethodType.TTF ? AppSettingValues.GetUnit() == UnitType.Celcius ?
                            StringService.GetLocalizedString("all_maturity_c_uppercase_units") :
                            StringService.GetLocalizedString("all_maturity_f_uppercase_units") : StringService.GetLocalizedString("all_days_uppercase");
                    }

                });
            }
            else if (e.PropertyName.Equals("PouringTimeAt"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SelectedDate = _sensor.LocalPouringTime;
                    OnPouringTimeSet();
                });
            }
            else if (e.PropertyName.Equals("StartTimeAt"))
            {
                // A start-time change only moves the pouring strip; SelectedDate follows the
                // pouring time alone.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPouringTimeSet();
                });
            }
        }

        /// <summary>
        /// The strip starts at the sensor's start time and is SecondsPassedAtPourting wide; it is
        /// hidden when either that value or StartTimeAt is zero, and the start and width then keep
        /// their previous values.
        /// </summary>
        private void OnPouringTimeSet()
        {
            double pouringSeconda = _sensor.SecondsPassedAtPourting;                        
            IsVisibleVerticalStripLine = !pouringSeconda.Equals(0) && !_sensor.StartTimeAt.Equals(0);
            if (IsVisibleVerticalStripLine)
            {
                // Update vertical strip line.
                VerticalStripLineStart = _sensor.LocalStartTime;
                VerticalStripLineWidth = pouringSeconda;
            }
        }

        /// <summary>
        /// Set by the caller; OnDataSet inserts an extra point at the pouring time right after this
        /// index.
        /// </summary>
        public int? IndexPourtingAt { get; set; }

        /// <summary>
        /// Works on a copy so thresholds never enter the stored data. Example: data 20 and 30 with
        /// limits 10 and 40 give minimum 10×0.95 = 9.5 and maximum 40×1.05 = 42. For negative
        /// values the factors swap so the padding still widens the range: a minimum of −5 becomes
        /// −5.25. With no data the previous range is kept.
        /// </summary>
        private void UpdateYzoom()
        {
            if (_dataMainForGetMaxAndMin == null || !_dataMainForGetMaxAndMin.Any())
            {
                return;
            }
            
            List<float> dataCollection = new List<float>(_dataMainForGetMaxAndMin);
            if (ThresholdLowerValueMain != null)
            {
                // Thresholds are divided by 1000 exactly when the data was, keeping both on the
                // same axis scale.
                float thresholdLowerValueMainProcessed = _isMaxOverthousand ? (float)ThresholdLowerValueMain.Value / 1000 :
                    (float)ThresholdLowerValueMain.Value;
                dataCollection.Add(thresholdLowerValueMainProcessed);
            }

            var minData = dataCollection.Min();
            YAxisMinimum = Math.Round(minData > 0 ? minData * 0.95 : minData * 1.05, 2);
            // The upper threshold is added only after the minimum is taken, so it can only raise
            // the maximum.
            if (ThresholdUpperValueMain != null)
            {
                float thresholdUpperValueMainProcessed = _isMaxOverthousand ? (float)ThresholdUpperValueMain.Value / 1000 :
                    (float)ThresholdUpperValueMain.Value;
                dataCollection.Add(thresholdUpperValueMainProcessed);
            }

            var maxData = dataCollection.Max();
            YAxisMaximum = Math.Round(maxData > 0 ? maxData * 1.05 : maxData * 0.95, 2);
        }

        /// <summary>
        /// For Strength, Maturity or any unhandled type the switch does nothing, so MainFloatPoints
        /// plots whatever the caller last stored. When the sensor has no samples of a kind, the
        /// previous list is also kept rather than cleared.
        /// </summary>
        public void OnDataSet()
        {
            try
            {
                DateTime nextDate;
                ObservableCollection<ChartDataModel> dataPointsSecondaryCollection;
                int logInterval, secondaryTemperatureCountOfMax;
                ObservableCollection<ChartDataModel> dataPointsTemperatureCountOfMax;

                switch (ChartType)
                {
                    case ChartType.Temperature:
                        IsEvraVel = false;
                        if (_sensor.LocalTemperaturesData != null && _sensor.LocalTemperaturesData.Any())
                        {
                            MainFloatPoints = new List<float>(_sensor.LocalTemperaturesData);
                        }
                        // Any humidity data on a temperature chart adds it as the secondary series
                        // and sets IsSmartRock3Sensor.
                        if (_sensor.HumiditiesData != null && _sensor.HumiditiesData.Count > 0)
                        {
                            SecondaryFloatPoints = new List<float>(_sensor.LocalHumiditiesData);
                            IsSmartRock3Sensor = true;
                        }
                        break;
                    case ChartType.Humidity:
                        if (_sensor.HumiditiesData != null && _sensor.HumiditiesData.Any())
                        {
                            MainFloatPoints = new List<float>(_sensor.HumiditiesData);
                        }
                        break;
                    case ChartType.TemperatureHumidity:
                        IsEvraVel = true;
                        if (_sensor.LocalTemperaturesData != null && _sensor.LocalTemperaturesData.Any())
                        {
                            MainFloatPoints = new List<float>(_sensor.LocalTemperaturesData);
                        }
                        if (_sensor.HumiditiesData != null && _sensor.HumiditiesData.Any())
                        {
                            SecondaryFloatPoints = new List<float>(_sensor.HumiditiesData);
                        }                        
                        break;
                    default:
                        break;
                };                

                // Without main data the method returns before touching DataPointsMain, so the
                // chart keeps its previous points.
                if (MainFloatPoints == null || !MainFloatPoints.Any())
                {
                    return;
                }

                // X values step by LogInterval minutes from the start time; with 08:00 and 15 they
                // are 08:00, 08:15, 08:30 and so on.
                nextDate = _sensor.LocalStartTime;
                
                dataPointsTemperatureCountOfMax = new ObservableCollection<ChartDataModel>();
                dataPointsSecondaryCollection = new ObservableCollection<ChartDataModel>();

                logInterval = _sensor.LogInterval;
                // One value of 1000 or more scales the whole main and secondary series: 2500 plots
                // as 2.5, while OriginalYValue keeps the rounded 2500 for display.
                _isMaxOverthousand = MainFloatPoints.Max() >= 1000;
                secondaryTemperatureCountOfMax = SecondaryFloatPoints == null ? 0 : SecondaryFloatPoints.Count();

                _dataMainForGetMaxAndMin.Clear();
                for (int i = 0; i < MainFloatPoints.Count(); i++)
                {
                    float temperatureData = MainFloatPoints[i];
                    ChartDataModel chartDataModel = new ChartDataModel();
                    dataPointsTemperatureCountOfMax.Add(chartDataModel);
                    chartDataModel.XValue = nextDate;
                    chartDataModel.OriginalYValue = GetPrecisionedData(temperatureData);
                    if (DataUnitMain != null)
                    {
                        chartDataModel.Unit = DataUnitMain;
                    }
                    chartDataModel.YValue = _isMaxOverthousand ? (float)(temperatureData / 1000) : (float)temperatureData;
                    _dataMainForGetMaxAndMin.Add((float)chartDataModel.YValue);

                    float? dataSecondary = null;
                    // Secondary samples are paired by index: samples past the main count are
                    // dropped, and main points past the secondary count get no partner.
                    if (i < secondaryTemperatureCountOfMax)
                    {
                        dataSecondary = SecondaryFloatPoints?.ElementAt(i);
                    }
                    if (dataSecondary != null)
                    {
                        ChartDataModel chartDatamodelSecondary = new ChartDataModel();
                        dataPointsSecondaryCollection.Add(chartDatamodelSecondary);
                        chartDatamodelSecondary.YValue = _isMaxOverthousand ? (float)dataSecondary.Value / 1000 : (float)dataSecondary.Value;
                        chartDatamodelSecondary.XValue = nextDate;
                        chartDatamodelSecondary.OriginalYValue = GetPrecisionedData((float)dataSecondary);
                        if (DataUnitSecondary != null)
                        {
                            chartDatamodelSecondary.Unit = DataUnitSecondary;
                        }                        
                        _secondarydataForGetMaxAndMin.Add((float)chartDatamodelSecondary.YValue);
                    }
                    nextDate = nextDate.AddMinutes(logInterval);
                }

                UpdateYzoom();

                // An extra point is needed only when the pouring minute falls between samples, for
                // example 40 minutes with a 15-minute interval (40 % 15 = 10).
                if (_sensor.MinutesPassedAtPourting != 999999 && _sensor.MinutesPassedAtPourting % logInterval != 0)
                {
                    if (IndexPourtingAt.HasValue && (IndexPourtingAt.Value < DataPointsMain.Count - 2 || IndexPourtingAt.Value == 0))
                    {
                        // The inserted point has Y 0 and sits at the pouring time, right after
                        // IndexPourtingAt.
                        dataPointsTemperatureCountOfMax.Insert(IndexPourtingAt.Value + 1, new ChartDataModel
                        {
                            YValue = 0,
                            XValue = _sensor.LocalPouringTime
                        });
                    }
                }

                // The new collections are built fully and then assigned, so bound views receive
                // each finished series in a single property change.
                DataPointsMain = dataPointsTemperatureCountOfMax;
                IsVisibleDataPointsSecondary = dataPointsSecondaryCollection.Any();
                DataPointsSecondary = dataPointsSecondaryCollection;
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, leaving the previously published points
                // on screen.
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// Decimal places by size: below 100 one (negatives included), 100–999 none, 1000–9999 two,
        /// 10000–99999 one, above that none; for example 123.46 gives 123 and 2345.678 gives
        /// 2345.68.
        /// </summary>
        private float GetPrecisionedData(float data)
        {
            if (data < 100)
            {
                return (float)Math.Round(data, 1);
            }
            else if (data >= 100 && data < 1000)
            {
                return (float)Math.Round(data, 0);
            }
            else if (data >= 1000 && data < 10000)
            {
                return (float)Math.Round(data, 2);
            }
            else if (data >= 10000 && data < 100000)
            {
                return (float)Math.Round(data, 1);
            }
            else
            {
                return (float)Math.Round(data, 0);
            }
        }

        /// <summary>
        /// Temperature takes both limits; Strength and Humidity take only StrengthLimit as the
        /// lower limit; other types keep their current thresholds. A null threshold clears the
        /// limits that apply. Change notices go out for the computed visibility and start
        /// properties, and the Y range is then recomputed so the limits stay inside the axis.
        /// </summary>
        private void OnThresholdSet()
        {
            ParameterThreshold threshold = _sensor.Threshold;
            switch (ChartType)
            {
                case ChartType.Temperature:                    
                    ThresholdUpperValueMain = threshold?.LocalTempLimitUpper;
                    ThresholdLowerValueMain = threshold?.LocalTempLimitLower;
                    break;
                case ChartType.Strength:
                case ChartType.Humidity:
                    ThresholdLowerValueMain = threshold?.StrengthLimit;
                    break;
            }
            OnPropertyChanged("IsVisibleHorizontalStripLineLowerMain");
            OnPropertyChanged("IsVisibleHorizontalStripLineUpperMain");

            // The width is only recomputed while the lower line is visible.
            if (IsVisibleHorizontalStripLineLowerMain)
            {
                SetHorizontalStripLineWidthMain();
            }

            OnPropertyChanged("HorizontalStripLineLowerStartMain");
            OnPropertyChanged("HorizontalStripLineUpperStartMain");
            UpdateYzoom();
        }
        
        public ChartType ChartType { get; protected set; }
        /// <summary>
        /// Temperature, humidity and combined charts hide the set-mix control; other types defer to
        /// the base class.
        /// </summary>
        public override bool IsVisibleSetMix
        {
            get { return ChartType != ChartType.Temperature && ChartType != ChartType.TemperatureHumidity && ChartType != ChartType.Humidity ? base.IsVisibleSetMix : false; }
        }

        public override bool IsVisibleSetTime
        {
            get { return ChartType != ChartType.Temperature && ChartType != ChartType.TemperatureHumidity && ChartType != ChartType.Humidity ? base.IsVisibleSetTime : false; }
        }

        public string YAxisTitleTemperature
        {
            get
            {
                return AppSettingValues.GetUnit() == UnitType.Celcius ? StringService.GetLocalizedString("all_temperature_c_uppercase") :
                    StringService.GetLocalizedString("all_temperature_f_uppercase");
            }
        }

        public string YAxisTitleHumidity
        {
            get
            {
                return StringService.GetLocalizedString("yaxistitle_humiditygraph");
            }
        }

        /// <summary>
        /// Public fields filled by OnDataSet or by the caller; they raise no change notifications.
        /// </summary>
        public List<float> MainFloatPoints;
        public List<float> SecondaryFloatPoints;

        /// <summary>
        /// The setter notifies only Maturity; YAxisTitleMain is copied from YAxisTitleMaturity once
        /// in the constructor, so later changes do not update the shown title.
        /// </summary>
        public float? _maturity = null;
        public float? Maturity
        {
            get { return _maturity; }
            set
            {
                _maturity = value;
                OnPropertyChanged("Maturity");
            }
        }

        /// <summary>
        /// Appends the localized thousand tag when Maturity is 1000 or more, then picks a
        /// degree-based title for a TTF mix or the days title otherwise.
        /// </summary>
        public string YAxisTitleMaturity
        {
            get
            {
                var maturityTag = "";
                if (Maturity != null && Maturity >= 1000)
                {
                    maturityTag = " " + StringService.GetLocalizedString("sensorgraphview_thousand");
                }
                if (_sensor.Mix != null && _sensor.Mix.MethodType == MethodType.TTF)
                {
                    return AppSettingValues.GetUnit() == UnitType.Celcius ?
                        StringService.GetLocalizedString("all_maturity_c_uppercase") + maturityTag :
                        StringService.GetLocalizedString("all_maturity_f_uppercase") + maturityTag;
                }
                else
                {
                    return StringService.GetLocalizedString("all_maturity_d_uppercase") + maturityTag;
                }
            }
        }
        public float? _strength = null;
        public float? Strength
        {
            get { return _strength; }
            set
            {
                _strength = value;
                OnPropertyChanged("Strength");
            }
        }

        /// <summary>
        /// Same thousand-tag rule as maturity, based on Strength; the unit follows the Celsius
        /// (MPa) or Fahrenheit (psi) setting.
        /// </summary>
        public string YAxisTitleStrength
        {
            get
            {                
                var maturityTag = "";
                if (_strength != null && _strength >= 1000)
                {
                    maturityTag = " " + StringService.GetLocalizedString("sensorgraphview_thousand");
                }
                return AppSettingValues.GetUnit() == UnitType.Celcius ?
                        StringService.GetLocalizedString("all_strength_mpa_uppercase") + maturityTag :
                        StringService.GetLocalizedString("all_strength_psi_uppercase") + maturityTag;
            }
        }        
    }
}
