using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Core.Utility.Custom;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace Core.Utility.Chart
{
    /// <summary>
    /// State of one sensor chart (ChartGraphView / ChartGenerator): the series, the axes, the
    /// threshold lines and the pouring-time bands. Subclasses fill the data and the texts.
    /// </summary>
    public class ChartGraphViewModel : ObservableObject
    {
        #region Fields
        string _graphTitle;
        ImageSource _mixIcon;
        object _selectedMix;
        DateTime? _selectedDate;
        ICommand _pickMix;
        ICommand _pickPouringTime;

        ObservableCollection<ChartDataModel> _dataPointsMain = new ObservableCollection<ChartDataModel>();
        ObservableCollection<ChartDataModel> _dataPointsSecondary = new ObservableCollection<ChartDataModel>();
        bool _isVisibleDataPointsSecondary;
        bool _isEvraVel;
        bool _isSmartRock3Sensor;
        string _dataUnitMain;
        string _dataUnitSecondary;
        Color _mainSeriesColor = GTColor.getLannelorBaseColor();
        Color _secondarySeriesColor = Color.Blue;

        string _yAxisTitleMain;
        Color _yAxisTitleColor = Color.Black;
        double _yAxisMinimum;
        double _yAxisMaximum = 100;
        string _secondaryYAxisTitle;
        Color _secondaryYAxisColor = Color.Blue;
        double _secondaryYAxisMinimum;
        double _secondaryYAxisMaximum = 100;

        double? _thresholdUpperValueMain;
        double? _thresholdLowerValueMain;
        string _horizontalStripLineUpperTextMain;
        string _horizontalStripLineLowerTextMain;
        double _horizontalStripLineWidthMain;
        Color _thresholdColor = Color.Red;

        bool _isVisibleVerticalStripLine;
        DateTime _verticalStripLineStart;
        DateTime? _verticalStripLineEnd;
        double _verticalStripLineWidth;
        string _verticalStripLineText;
        Color _verticalStripLineColor = Color.FromHsla(0, 0, .5, .5);
        bool _isVisibleVerticalStripLineAnother;
        DateTime? _verticalStripLineStartAnother;
        DateTime? _verticalStripLineEndAnother;
        string _verticalStripLineTextAnother;
        Color _verticalStripLineColorAnother = Color.FromHsla(116, 37, .29, .25);

        ChartZoomPanBehavior _zoomPanGraphBehaviour;
        #endregion

        #region General
        public string GraphTitle
        {
            get => _graphTitle;
            set => SetProperty(ref _graphTitle, value);
        }

        public ImageSource MixIcon
        {
            get => _mixIcon;
            set => SetProperty(ref _mixIcon, value);
        }

        /// <summary>
        /// The mix applied to the sensor, or null. Kept as object because mixes are database
        /// models this library does not know.
        /// </summary>
        public object SelectedMix
        {
            get => _selectedMix;
            set
            {
                SetProperty(ref _selectedMix, value);
                OnPropertyChanged(nameof(IsVisibleSetMix));
            }
        }

        /// <summary>
        /// The pouring time; null or default(DateTime) when none is set.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                SetProperty(ref _selectedDate, value);
                OnPropertyChanged(nameof(IsVisibleSetTime));
            }
        }

        /// <summary>
        /// True while no mix is selected, to offer picking one.
        /// </summary>
        public virtual bool IsVisibleSetMix => SelectedMix == null;

        /// <summary>
        /// True while no pouring time is set, to offer setting one. DateTimeTool reports an unset
        /// time as its default date (the epoch), which also counts as unset.
        /// </summary>
        public virtual bool IsVisibleSetTime =>
            SelectedDate == null || SelectedDate.Value == default(DateTime) || SelectedDate.Value == DateTimeTool.DefaultDatetime;

        public ICommand PickMix
        {
            get => _pickMix;
            set => SetProperty(ref _pickMix, value);
        }

        public ICommand PickPouringTime
        {
            get => _pickPouringTime;
            set => SetProperty(ref _pickPouringTime, value);
        }

        /// <summary>
        /// The zoom/pan behaviour of the chart showing this model, so it can be reset.
        /// </summary>
        public ChartZoomPanBehavior ZoomPanGraphBehaviour
        {
            get => _zoomPanGraphBehaviour;
            set => SetProperty(ref _zoomPanGraphBehaviour, value);
        }
        #endregion

        #region Series
        public ObservableCollection<ChartDataModel> DataPointsMain
        {
            get => _dataPointsMain;
            set => SetProperty(ref _dataPointsMain, value);
        }

        public ObservableCollection<ChartDataModel> DataPointsSecondary
        {
            get => _dataPointsSecondary;
            set => SetProperty(ref _dataPointsSecondary, value);
        }

        public bool IsVisibleDataPointsSecondary
        {
            get => _isVisibleDataPointsSecondary;
            set => SetProperty(ref _isVisibleDataPointsSecondary, value);
        }

        /// <summary>
        /// The secondary series is a second quantity (humidity) on its own axis, not a second
        /// temperature.
        /// </summary>
        public bool IsEvraVel
        {
            get => _isEvraVel;
            set => SetProperty(ref _isEvraVel, value);
        }

        /// <summary>
        /// The sensor has a cable and a body temperature, shown as two series with a legend.
        /// </summary>
        public bool IsSmartRock3Sensor
        {
            get => _isSmartRock3Sensor;
            set => SetProperty(ref _isSmartRock3Sensor, value);
        }

        public string DataUnitMain
        {
            get => _dataUnitMain;
            set => SetProperty(ref _dataUnitMain, value);
        }

        public string DataUnitSecondary
        {
            get => _dataUnitSecondary;
            set => SetProperty(ref _dataUnitSecondary, value);
        }

        public Color MainSeriesColor
        {
            get => _mainSeriesColor;
            set => SetProperty(ref _mainSeriesColor, value);
        }

        public Color SecondarySeriesColor
        {
            get => _secondarySeriesColor;
            set => SetProperty(ref _secondarySeriesColor, value);
        }
        #endregion

        #region Axes
        public string YAxisTitleMain
        {
            get => _yAxisTitleMain;
            set => SetProperty(ref _yAxisTitleMain, value);
        }

        public Color YAxisTitleColor
        {
            get => _yAxisTitleColor;
            set => SetProperty(ref _yAxisTitleColor, value);
        }

        public double YAxisMinimum
        {
            get => _yAxisMinimum;
            set => SetProperty(ref _yAxisMinimum, value);
        }

        public double YAxisMaximum
        {
            get => _yAxisMaximum;
            set => SetProperty(ref _yAxisMaximum, value);
        }

        public string SecondaryYAxisTitle
        {
            get => _secondaryYAxisTitle;
            set => SetProperty(ref _secondaryYAxisTitle, value);
        }

        public Color SecondaryYAxisColor
        {
            get => _secondaryYAxisColor;
            set => SetProperty(ref _secondaryYAxisColor, value);
        }

        public double SecondaryYAxisMinimum
        {
            get => _secondaryYAxisMinimum;
            set => SetProperty(ref _secondaryYAxisMinimum, value);
        }

        public double SecondaryYAxisMaximum
        {
            get => _secondaryYAxisMaximum;
            set => SetProperty(ref _secondaryYAxisMaximum, value);
        }
        #endregion

        #region Threshold lines
        /// <summary>
        /// Upper limit drawn as a horizontal line; null hides the line.
        /// </summary>
        public double? ThresholdUpperValueMain
        {
            get => _thresholdUpperValueMain;
            set => SetProperty(ref _thresholdUpperValueMain, value);
        }

        /// <summary>
        /// Lower limit drawn as a horizontal line; null hides the line.
        /// </summary>
        public double? ThresholdLowerValueMain
        {
            get => _thresholdLowerValueMain;
            set => SetProperty(ref _thresholdLowerValueMain, value);
        }

        /// <summary>
        /// The line properties below are worked out from the thresholds; whoever changes a
        /// threshold raises their change notifications.
        /// </summary>
        public bool IsVisibleHorizontalStripLineUpperMain => ThresholdUpperValueMain != null;

        public bool IsVisibleHorizontalStripLineLowerMain => ThresholdLowerValueMain != null;

        public double HorizontalStripLineUpperStartMain => ThresholdUpperValueMain ?? 0;

        public double HorizontalStripLineLowerStartMain => ThresholdLowerValueMain ?? 0;

        public string HorizontalStripLineUpperTextMain
        {
            get => _horizontalStripLineUpperTextMain;
            set => SetProperty(ref _horizontalStripLineUpperTextMain, value);
        }

        public string HorizontalStripLineLowerTextMain
        {
            get => _horizontalStripLineLowerTextMain;
            set => SetProperty(ref _horizontalStripLineLowerTextMain, value);
        }

        /// <summary>
        /// Thickness of both threshold lines in y-axis units, counted up from their start.
        /// </summary>
        public double HorizontalStripLineWidthMain
        {
            get => _horizontalStripLineWidthMain;
            set => SetProperty(ref _horizontalStripLineWidthMain, value);
        }

        public Color ThresholdColor
        {
            get => _thresholdColor;
            set => SetProperty(ref _thresholdColor, value);
        }

        /// <summary>
        /// Gives the threshold lines their thickness: a thin line of 0.1 y-axis units.
        /// </summary>
        public virtual void SetHorizontalStripLineWidthMain()
        {
            HorizontalStripLineWidthMain = 0.1;
        }
        #endregion

        #region Pouring time bands
        /// <summary>
        /// Band from VerticalStripLineStart, VerticalStripLineWidth minutes wide (the time before
        /// pouring), with a marker at VerticalStripLineEnd labelled VerticalStripLineText.
        /// </summary>
        public bool IsVisibleVerticalStripLine
        {
            get => _isVisibleVerticalStripLine;
            set => SetProperty(ref _isVisibleVerticalStripLine, value);
        }

        public DateTime VerticalStripLineStart
        {
            get => _verticalStripLineStart;
            set => SetProperty(ref _verticalStripLineStart, value);
        }

        public DateTime? VerticalStripLineEnd
        {
            get => _verticalStripLineEnd;
            set => SetProperty(ref _verticalStripLineEnd, value);
        }

        public double VerticalStripLineWidth
        {
            get => _verticalStripLineWidth;
            set => SetProperty(ref _verticalStripLineWidth, value);
        }

        public string VerticalStripLineText
        {
            get => _verticalStripLineText;
            set => SetProperty(ref _verticalStripLineText, value);
        }

        public Color VerticalStripLineColor
        {
            get => _verticalStripLineColor;
            set => SetProperty(ref _verticalStripLineColor, value);
        }

        /// <summary>
        /// The second band and marker, for a suggested pouring time.
        /// </summary>
        public bool IsVisibleVerticalStripLineAnother
        {
            get => _isVisibleVerticalStripLineAnother;
            set => SetProperty(ref _isVisibleVerticalStripLineAnother, value);
        }

        public DateTime? VerticalStripLineStartAnother
        {
            get => _verticalStripLineStartAnother;
            set => SetProperty(ref _verticalStripLineStartAnother, value);
        }

        public DateTime? VerticalStripLineEndAnother
        {
            get => _verticalStripLineEndAnother;
            set => SetProperty(ref _verticalStripLineEndAnother, value);
        }

        public string VerticalStripLineTextAnother
        {
            get => _verticalStripLineTextAnother;
            set => SetProperty(ref _verticalStripLineTextAnother, value);
        }

        public Color VerticalStripLineColorAnother
        {
            get => _verticalStripLineColorAnother;
            set => SetProperty(ref _verticalStripLineColorAnother, value);
        }
        #endregion
    }
}
