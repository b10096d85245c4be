/*
 * Holds the display state of a sensor data chart screen. This includes the main and secondary
 * point collections, axis titles and ranges, upper and lower threshold strip lines on the main
 * axis, and two independent vertical date-range strip lines. It also covers series and axis
 * colors, zoom/pan behaviour, and the pouring-time and mix controls. Every settable property
 * stores into its backing field through SetProperty of the ObservableObject base, so all state is
 * exposed as properties rather than methods. The constructor seeds the two vertical strip line
 * colors, empty point collections and the theme background, and other values keep their defaults
 * until assigned. Five members are virtual so a derived presenter can change visibility rules or
 * the strip line width.
 */
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Custom;
using Core.Utility.Services;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.ViewModels
{
    /// <summary>
    /// Clase que se usara para colocar las propiedades de la vista.
    /// </summary>
    public partial class SensorDataGraphPresenter : ObservableObject, ISensorDataPresenter
    {
        #region field
        /// <summary>
        /// Labels for the upper and lower horizontal strip lines on the main axis; each line has
        /// its own visibility flag and start value, while both share the single width in
        /// _horizontalStripLineWidthMain.
        /// </summary>
        private string _horizontalStripLineUpperTextMain;
        private string _horizontalStripLineLowerTextMain;
        private bool _isVisibleHorizontalStripLineLowerMain;
        private bool _isVisibleHorizontalStripLineUpperMain;
        private double _horizontalStripLineUpperStartMain;
        private double _horizontalStripLineLowerStartMain;
        private double _horizontalStripLineWidthMain;
        /// <summary>
        /// Backing stores for the main and secondary series points; the constructor fills both
        /// through their properties with empty collections.
        /// </summary>
        public ObservableCollection<ChartDataModel> _dataPointsMain;
        public ObservableCollection<ChartDataModel> _dataPointsSecondary;
        /// <summary>
        /// Visibility of the secondary series, held apart from its point collection so the series
        /// can be hidden without clearing its data.
        /// </summary>
        private bool _isVisibleDataPointsSecondary;
        private string _graphTitle;
        private bool _isVisibleVerticalStripLine;
        /// <summary>
        /// Date range of the first vertical strip line; nullable so an unset range is held as null
        /// rather than as a sentinel date.
        /// </summary>
        private DateTime? _verticalStripLineStart;
        private DateTime? _verticalStripLineEnd;
        private string _verticalStripLineText;
        /// <summary>
        /// Second vertical strip line, independent of the first, with its own visibility, range,
        /// text, width and color (_verticalStripLineColorAnother).
        /// </summary>
        private bool _isVisibleVerticalStripLineAnother;
        private DateTime? _verticalStripLineStartAnother;
        private DateTime? _verticalStripLineEndAnother;
        private string _verticalStripLineTextAnother;
        private double _verticalStripLineWidth;
        private double _verticalStripLineWidthAnother;
        private string _yAxisTitleMain;
        /// <summary>
        /// Range of the main Y axis; the secondary axis range lives separately in
        /// _secondaryYAxisMinimum and _secondaryYAxisMaximum.
        /// </summary>
        private double _yAxisMinimum;
        private double _yAxisMaximum;
        private string _cableLabel;
        private string _bodyLabel;
        private double _secondaryYAxisMinimum;
        private double _secondaryYAxisMaximum;
        private bool _isVisibleGraph;
        private bool _isVisibleSetTime;
        private string _textSelectedData;
        /// <summary>
        /// Pouring time value, its display text (_textSelectedData) and the picking command are
        /// stored separately; assigning one through its setter does not touch the others.
        /// </summary>
        private DateTime _pouringTimeDate;
        private Command _pickPouringTimeCommand;
        /// <summary>
        /// Visibility flags for the mix selector and its two warning states, each exposed through a
        /// virtual property.
        /// </summary>
        private bool _isVisibleSetMix;
        private bool _isVisibleMixWithoutCalibration;
        private bool _isVisibleMixWithoutPouringTime;

        private string _mixName;
        private Command _pickMixCommand;
        private ImageSource _mixIcon;

        private bool _isBodyTemp;

        private string _secondaryYAxisTitle;

        /// <summary>
        /// Zoom/pan behaviour handed to the chart; it stays null until a caller assigns one.
        /// </summary>
        private ChartZoomPanBehavior _zoomPanGraphBehaviour;

        private bool _isSmartRock3Sensor;

        #endregion

        #region constructor
        /// <summary>
        /// Constructor de la clase SensorDataGraphPresenter.
        /// </summary>
        public SensorDataGraphPresenter()
        {
            // Saturation 0 makes the hue irrelevant, so lightness 0.5 gives a mid grey, drawn half
            // transparent (alpha 0.5) for the first vertical strip line.
            _verticalStripLineColor = Color.FromHsla(0, 0, .5, 0.5);
            // Seed color of the second vertical strip line, drawn at alpha 0.25 so it stays
            // lighter than the first.
            _verticalStripLineColorAnother = Color.FromHsla(116, 37, .29, 0.25);
            // Both collections start empty rather than null, so points can be added as soon as the
            // presenter exists.
            DataPointsMain = new ObservableCollection<ChartDataModel>();
            DataPointsSecondary = new ObservableCollection<ChartDataModel>();
            // The theme's background color is read once here; a later theme change is only
            // reflected if LineBackgroundColor is reassigned.
            LineBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
        }
        #endregion

        #region getter/setter
        /// <summary>
        /// Each setter below hands the new value and its backing field to SetProperty, so adding a
        /// property follows the same pattern.
        /// </summary>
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

        public bool IsVisibleHorizontalStripLineLowerMain
        {
            get => _isVisibleHorizontalStripLineLowerMain;
            set => SetProperty(ref _isVisibleHorizontalStripLineLowerMain, value);
        }

        public bool IsVisibleHorizontalStripLineUpperMain
        {
            get => _isVisibleHorizontalStripLineUpperMain;
            set => SetProperty(ref _isVisibleHorizontalStripLineUpperMain, value);
        }

        public double HorizontalStripLineUpperStartMain
        {
            get => _horizontalStripLineUpperStartMain;
            set => SetProperty(ref _horizontalStripLineUpperStartMain, value);
        }
        public double HorizontalStripLineLowerStartMain
        {
            get => _horizontalStripLineLowerStartMain;
            set => SetProperty(ref _horizontalStripLineLowerStartMain, value);
        }
        public double HorizontalStripLineWidthMain
        {
            get => _horizontalStripLineWidthMain;
            set => SetProperty(ref _horizontalStripLineWidthMain, value);
        }

        /// <summary>
        /// Replacing the whole collection goes through SetProperty; adding or removing points
        /// changes the existing collection instead.
        /// </summary>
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

        public string GraphTitle
        {
            get => _graphTitle;
            set => SetProperty(ref _graphTitle, value);
        }

        public bool IsVisibleVerticalStripLine
        {
            get => _isVisibleVerticalStripLine;
            set => SetProperty(ref _isVisibleVerticalStripLine, value);
        }
        /// <summary>
        /// Null start or end leaves the first vertical strip line without a range.
        /// </summary>
        public DateTime? VerticalStripLineStart
        {
            get => _verticalStripLineStart;
            set => SetProperty(ref _verticalStripLineStart, value);
        }
        public DateTime? VerticalStripLineEnd
        {
            get => _verticalStripLineEnd;
            set => SetProperty(ref _verticalStripLineEnd, value);
        }
        public string VerticalStripLineText
        {
            get => _verticalStripLineText;
            set => SetProperty(ref _verticalStripLineText, value);
        }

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

        public double VerticalStripLineWidth
        {
            get => _verticalStripLineWidth;
            set => SetProperty(ref _verticalStripLineWidth, value);
        }
        public double VerticalStripLineWidthAnother
        {
            get => _verticalStripLineWidthAnother;
            set => SetProperty(ref _verticalStripLineWidthAnother, value);
        }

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
        public Color VerticalStripLineColor
        {
            get => _verticalStripLineColor;
            set => SetProperty(ref _verticalStripLineColor, value);
        }
        /// <summary>
        /// Reads and writes _verticalStripLineColorAnother, the color of the second vertical strip
        /// line, seeded in the constructor.
        /// </summary>
        public Color VerticalStripLineColorAnotherVerticalStripLineColor
        {
            get => _verticalStripLineColorAnother;
            set => SetProperty(ref _verticalStripLineColorAnother, value);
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

        public string CableLabel
        {
            get => _cableLabel;
            set => SetProperty(ref _cableLabel, value);
        }
        public string BodyLabel
        {
            get => _bodyLabel;
            set => SetProperty(ref _bodyLabel, value);
        }

        /// <summary>
        /// Reads and writes the secondary axis minimum held in _secondaryYAxisMinimum.
        /// </summary>
        public double SecondaryYAxisMinimumYAxisMaximum
        {
            get => _secondaryYAxisMinimum;
            set => SetProperty(ref _secondaryYAxisMinimum, value);
        }

        /// <summary>
        /// Reads and writes the secondary axis maximum held in _secondaryYAxisMaximum.
        /// </summary>
        public double SecondaryYAxisMaximumSecondaryYAxisMinimumYAxisMaximum
        {
            get => _secondaryYAxisMaximum;
            set => SetProperty(ref _secondaryYAxisMaximum, value);
        }
        #endregion

        /// <summary>
        /// Sets the width shared by both horizontal strip lines to 0.1. The constructor does not
        /// call this, so the width stays 0 until this runs or HorizontalStripLineWidthMain is
        /// assigned; derived presenters may override it.
        /// </summary>
        public virtual void SetHorizontalStripLineWidthMain()
        {
            HorizontalStripLineWidthMain = 0.1;
        }

        #region visibility
        public bool IsVisibleGraph
        {
            get => _isVisibleGraph;
            set => SetProperty(ref _isVisibleGraph, value);
        }
        /// <summary>
        /// Virtual so a derived presenter can decide when the set-time prompt shows.
        /// </summary>
        public virtual bool IsVisibleSetTime
        {
            get => _isVisibleSetTime;
            set => SetProperty(ref _isVisibleSetTime, value);
        }
        #endregion

        /// <summary>
        /// Looked up on every read rather than cached; with no setter, nothing here raises a change
        /// for this text or the one below.
        /// </summary>
        public string NoPouringTimeSetText => StringService.GetLocalizedString("sensor_data_no_pouring_time");

        public string PouringTimeText => StringService.GetLocalizedString("sensor_data_set_pouring_time");

        /// <summary>
        /// Text form of the selected date, backed by _textSelectedData.
        /// </summary>
        public string TextSelectedDate
        {
            get => _textSelectedData;
            set => SetProperty(ref _textSelectedData, value);
        }

        public DateTime PouringTimeDate
        {
            get => _pouringTimeDate;
            set => SetProperty(ref _pouringTimeDate, value);
        }
        public Command PickPouringTimeCommand
        {
            get => _pickPouringTimeCommand;
            set => SetProperty(ref _pickPouringTimeCommand, value);
        }
        /// <summary>
        /// Virtual so a derived presenter can decide when the mix selector shows.
        /// </summary>
        public virtual bool IsVisibleSetMix
        {
            get => _isVisibleSetMix;
            set => SetProperty(ref _isVisibleSetMix, value);
        }
        /// <summary>
        /// Virtual; marks the state where a mix is shown without calibration.
        /// </summary>
        public virtual bool IsVisibleMixWithoutCalibration
        {
            get => _isVisibleMixWithoutCalibration;
            set => SetProperty(ref _isVisibleMixWithoutCalibration, value);
        }
        /// <summary>
        /// Virtual; marks the state where a mix is shown without a pouring time.
        /// </summary>
        public virtual bool IsVisibleMixWithoutPouringTime
        {
            get => _isVisibleMixWithoutPouringTime;
            set => SetProperty(ref _isVisibleMixWithoutPouringTime, value);
        }
        public string MixName
        {
            get => _mixName;
            set => SetProperty(ref _mixName, value);
        }
        public Command PickMixCommand
        {
            get => _pickMixCommand;
            set => SetProperty(ref _pickMixCommand, value);
        }
        public ImageSource MixIcon
        {
            get => _mixIcon;
            set => SetProperty(ref _mixIcon, value);
        }

        #region series color
        public Color MainSeriesColor
        {
            get => _mainSeriesColor;
            set => SetProperty(ref _mainSeriesColor, value);
        }
        /// <summary>
        /// Flag stored for the view to choose the body temperature presentation; this class reads
        /// it nowhere else.
        /// </summary>
        public bool IsBodyTemp
        {
            get => _isBodyTemp;
            set => SetProperty(ref _isBodyTemp, value);
        }
        public Color SecondaryYAxisColor
        {
            get => _secondaryYAxisColor;
            set => SetProperty(ref _secondaryYAxisColor, value);
        }

        public string SecondaryYAxisTitle
        {
            get => _secondaryYAxisTitle;
            set => SetProperty(ref _secondaryYAxisTitle, value);
        }
        public Color SecondarySeriesColor
        {
            get => _secondarySeriesColor;
            set => SetProperty(ref _secondarySeriesColor, value);
        }
        public Color ThresholdColor
        {
            get => _thresholdColor;
            set => SetProperty(ref _thresholdColor, value);
        }

        public Color LineBackgroundColor
        {
            get => _lineBackgroundColor;
            set => SetProperty(ref _lineBackgroundColor, value);
        }

        /// <summary>
        /// Behaviour object assigned by the caller; replacing it swaps the chart's zoom and pan
        /// settings as a whole.
        /// </summary>
        public ChartZoomPanBehavior ZoomPanGraphBehaviour
        {
            get => _zoomPanGraphBehaviour;
            set => SetProperty(ref _zoomPanGraphBehaviour, value);
        }

        /// <summary>
        /// Flag marking a SmartRock3 sensor; no other member of this class reads it.
        /// </summary>
        public bool IsSmartRock3Sensor
        {
            get => _isSmartRock3Sensor;
            set => SetProperty(ref _isSmartRock3Sensor, value);
        }

        /// <summary>
        /// Read from the current theme on each get, so it follows the theme without being stored.
        /// </summary>
        public Color TitleColor => ThemeManager.Current.TitleColor;
        /// <summary>
        /// Hex in AARRGGBB order: alpha 0x7F (127 of 255, about 50%) over black, fixed regardless
        /// of theme.
        /// </summary>
        public Color DateTimeAxisTextColor => Color.FromHex("#7f000000");
        /// <summary>
        /// In a dark theme the legend uses the theme's title color; otherwise it is plain black.
        /// </summary>
        public Color LegendTextColor => ThemeManager.Current.IsDark ? ThemeManager.Current.TitleColor : Color.Black;

        #endregion
    }
}
