/*
 * Backs a page that compares the user's pouring time with a suggested one (PouringAtAI) on a
 * temperature graph. The caller must set SensorTemperatureGraphViewModel and PouringAtAI before
 * LoadData. LoadData draws two vertical strip lines on that graph: the main one for the sensor's
 * own pouring time and the "Another" one for the suggestion. Save and Cancel hand PouringAtAI to
 * AIDetectPourtingTimeTaskManager and navigate back once it reports completion.
 */
using Core.DAL.DBModel;
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels.SensorDataPageViewModels
{
    public partial class SensorPouringTimeSelectionViewModel : AuthorizedViewModelBase
    {
        private Sensor _sensor;
        /// <summary>
        /// Colours are set here, before the graph exists; LoadData copies them onto the graph.
        /// </summary>
        public SensorPouringTimeSelectionViewModel(Sensor sensor, ContentPage page) : base(page)
        {
            _verticalStripLineColor = Color.FromHsla(0, 0, 0.5, 0.5);
            _verticalStripLineColorAnother = Color.FromHsla(116, 37, 0.29, 0.25);
            _sensor = sensor;
        }

        public SensorGraphViewModel SensorTemperatureGraphViewModel { get; internal set; }

        public override void BackButtonPressed(object obj)
        {
            // Runs on every back navigation, including the ones the Save and Cancel callbacks
            // trigger.
            DiagnosticTool.LogEvent("SensorPouringTimeSelectionViewModel", "AISuggestionReview -> Refuse AI Suggestion", new System.Collections.Generic.Dictionary<string, string>()
            {
                { "uuid", _sensor.UUID },
                { "name", _sensor.Name }
            });
            base.BackButtonPressed(obj);
        }

        internal void LoadData()
        {
            // Clearing both limits removes the limit lines and keeps them out of the Y range that
            // OnDataSet computes.
            SensorTemperatureGraphViewModel.ThresholdUpperValueMain = null;
            SensorTemperatureGraphViewModel.ThresholdLowerValueMain = null;
            SensorTemperatureGraphViewModel.OnDataSet();
            SensorTemperatureGraphViewModel.VerticalStripLineColor = VerticalStripLineColor;
            SensorTemperatureGraphViewModel.VerticalStripLineColorAnother = VerticalStripLineColorAnother;
            
            if (_sensor.PouringTimeAt != 0)
            {
                // This start is overwritten by OnPouringTimeSet at the end, which resets it to the
                // sensor start time and recomputes the visibility.
                SensorTemperatureGraphViewModel.VerticalStripLineStart = _sensor.LocalPouringTime;
                SensorTemperatureGraphViewModel.IsVisibleVerticalStripLine = true;
            }
            // Zero means no suggestion, so the suggestion line's start is left as it was.
            if (PouringAtAI != 0)
            {
                SensorTemperatureGraphViewModel.VerticalStripLineStartAnother = DateTimeTool.GetLocalDatetimeFromUTCSeconds(PouringAtAI);
            }
            // Shows the suggestion line; SelectAI stores nothing itself and writes straight to the
            // graph.
            SelectAI = true;
            OnAIPouringTimeSet();
            OnPouringTimeSet();
        }

        /// <summary>
        /// Same visibility rule as the graph's own handler, but it also sets the line end to the
        /// pouring time and formats that time into the tooltip.
        /// </summary>
        private void OnPouringTimeSet()
        {
            double pouringSeconda = _sensor.SecondsPassedAtPourting;
            SensorTemperatureGraphViewModel.IsVisibleVerticalStripLine = !pouringSeconda.Equals(0) && !_sensor.StartTimeAt.Equals(0);
            if (SensorTemperatureGraphViewModel.IsVisibleVerticalStripLine)
            {
                // Update vertical strip line.
                SensorTemperatureGraphViewModel.VerticalStripLineStart = _sensor.LocalStartTime;
                SensorTemperatureGraphViewModel.VerticalStripLineWidth = pouringSeconda;
                SensorTemperatureGraphViewModel.VerticalStripLineEnd = _sensor.LocalPouringTime;
                SensorTemperatureGraphViewModel.VerticalStripLineText = string.Format(StringService.GetLocalizedString("ai_template_tooltip_user_pouringtime"), SensorTemperatureGraphViewModel.VerticalStripLineEnd);
            }
        }

        /// <summary>
        /// Example: suggestion 1000 and start 400 give 600; a suggestion of 0 or 999999, or one
        /// before the start, gives 0.
        /// </summary>
        public long SecondsPassedAtPourtingAI
        {
            get
            {
                var pouringTimeAI = PouringAtAI;
                var startTimeAt = _sensor.StartTimeAt;
                var pouringSeconda = pouringTimeAI - startTimeAt;
                if (pouringTimeAI == 0 || pouringTimeAI.Equals(999999L) || pouringSeconda < 0)
                {
                    return 0;
                }
                return pouringSeconda;
            }
        }

        /// <summary>
        /// Converts PouringAtAI even when it is 0, so the tooltip always receives a date.
        /// </summary>
        private void OnAIPouringTimeSet()
        {
            SensorTemperatureGraphViewModel.VerticalStripLineEndAnother = DateTimeTool.GetLocalDatetimeFromUTCSeconds(PouringAtAI);
            SensorTemperatureGraphViewModel.VerticalStripLineTextAnother = string.Format(StringService.GetLocalizedString("ai_template_tooltip_roxi_pouringtime"), SensorTemperatureGraphViewModel.VerticalStripLineEndAnother);
        }

        /// <summary>
        /// Reads and writes the graph's flag directly, so the graph must be set before this is
        /// used.
        /// </summary>
        public bool SelectAI
        {
            get
            {
                return SensorTemperatureGraphViewModel.IsVisibleVerticalStripLineAnother;
            }
            set
            {
                SensorTemperatureGraphViewModel.IsVisibleVerticalStripLineAnother = value;
                OnPropertyChanged("SelectAI");
            }
        }

        private Color _verticalStripLineColor;
        private Color _verticalStripLineColorAnother;

        public Color VerticalStripLineColor
        {
            get { return _verticalStripLineColor; }
            set
            {
                _verticalStripLineColor = value;
                OnPropertyChanged("VerticalStripLineColor");
            }
        }

        public Color VerticalStripLineColorAnother
        {
            get { return _verticalStripLineColorAnother; }
            set
            {
                _verticalStripLineColorAnother = value;
                OnPropertyChanged("VerticalStripLineColorAnother");
            }
        }

        public long PouringAtAI { get; set; }

        /// <summary>
        /// Each read builds a new Command; navigation back happens only in the manager's completion
        /// callback.
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                return new Command(() =>
                {
                    SyncTasks.AIDetectPourtingTimeTaskManager.CancelAISuggestion(_sensor, PouringAtAI, () =>
                    {
                        BackButtonPressed(null);
                    });
                });
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(() =>
                {
                    SyncTasks.AIDetectPourtingTimeTaskManager.SaveAISuggestion(_sensor, PouringAtAI, () =>
                    {
                        BackButtonPressed(null);
                    });
                });
            }
        }
    }
}
