/*
 * Holds the bindable state of the gradient graph page: two chart controls, the gradient and
 * differential series lists, axes, a threshold strip line and its styling values. Assigning a
 * property raises a change notification by name, either directly or through SetProperty. Mutating
 * a list in place, as the interactor does with Add, raises none. The two chart properties raise no
 * notification at all. The presenter exposes an instance as GraphItems, which the interactor
 * fills.
 */
using System.Collections.Generic;
using System.Drawing;
using Core.DAL.DBModel;
using Core.Utility.Chart;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using Syncfusion.XForms.TabView;
using Syncfusion.SfChart.XForms;
using Microsoft.CSharp;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
	public class DisplayGradientGraphModel : ObservableObject
	{
		/// <summary>
		/// Both charts are created with the model. Their setters swap instances without notifying
		/// bindings.
		/// </summary>
		SfChart _gradientsfChart = new SfChart();
		SfChart _differentialSfChart = new SfChart();
		TabItemCollection _tabItems;
		public TabItemCollection TabItems
		{
			get
			{
				return _tabItems;
			}
			set
			{
				_tabItems = value;
				OnPropertyChanged("TabItems");
			}
		}

		/// <summary>
		/// The three nested series lists start empty, so code can add to them straight away. The
		/// differential list starts null until the interactor assigns it.
		/// </summary>
		List<List<ChartDataModel>> _listCableGradientSeries = new List<List<ChartDataModel>>();
		List<List<ChartDataModel>> _listBodyGradientSeries = new List<List<ChartDataModel>>();
		List<List<ChartDataModel>> _listGradientSeries = new List<List<ChartDataModel>>();
		List<ChartDataModel> _listDifferentialSeries;

		NumericalStripLine _thresholdStripLine;
		NumericalAxis _yAxis;
		NumericalAxis _differentialyAxis;
		bool _isNewCaseButtonVisible;
		double _horizontalStripLineUpperStartMain;
		bool _isVisibleHorizontalStripLineUpperMain;
		string _horizontalStripLineUpperTextMain;
		Color _thresholdColor;
		string _yAxisTitleMain;
		Color _yAxisTitleColor;
		double _horizontalStripLineWidthMain;

		public SfChart GradientSfChart
		{
			get { return _gradientsfChart; }
			set { _gradientsfChart = value; }
		}

		public SfChart DifferentialSfChart
		{
			get { return _differentialSfChart; }
			set { _differentialSfChart = value; }
		}

		public List<List<ChartDataModel>> ListCableGradientSeries
		{
			get
			{
				return _listCableGradientSeries;
			}
			set
			{
				_listCableGradientSeries = value;
				OnPropertyChanged("ListCableGradientSeries");
			}
		}

		public List<List<ChartDataModel>> ListBodyGradientSeries
		{
			get
			{
				return _listBodyGradientSeries;
			}
			set
			{
				_listBodyGradientSeries = value;
				OnPropertyChanged("ListBodyGradientSeries");
			}
		}

		public NumericalStripLine ThresholdStripLine
		{
			get
			{
				return _thresholdStripLine;
			}
			set
			{
				_thresholdStripLine = value;
				OnPropertyChanged("ThresholdStripLine");
			}
		}

		public NumericalAxis YAxis
		{
			get
			{
				return _yAxis;
			}
			set
			{
				_yAxis = value;
				OnPropertyChanged("YAxis");
			}
		}

		public NumericalAxis DifferentialYAxis
		{
			get
			{
				return _differentialyAxis;
			}
			set
			{
				_differentialyAxis = value;
				OnPropertyChanged("DifferentialYAxis");
			}
		}

		/// <summary>
		/// Each inner list is one chart series. The interactor adds a temperature series per sensor
		/// and a humidity series for sensors that have humidity data.
		/// </summary>
		public List<List<ChartDataModel>> ListGradientSeries
		{
			get
			{
				return _listGradientSeries;
			}
			set
			{
				_listGradientSeries = value;
				OnPropertyChanged("ListGradientSeries");
			}
		}

		/// <summary>
		/// Replaced as a whole by the interactor on each differential load, which is what raises
		/// this notification.
		/// </summary>
		public List<ChartDataModel> ListDifferentialSeries
        {
            get
            {
                return _listDifferentialSeries;
            }
            set
            {
                _listDifferentialSeries = value;
                OnPropertyChanged("ListDifferentialSeries");
            }
        }

		/// <summary>
		/// Bound state for the new-case button. The interactor sets it from DisplaySaveButton after
		/// loading graphs.
		/// </summary>
		public bool IsNewCaseButtonVisible
		{
			get
			{
				return _isNewCaseButtonVisible;
			}
			set
			{
				_isNewCaseButtonVisible = value;
				OnPropertyChanged("IsNewCaseButtonVisible");
			}
		}

		public double HorizontalStripLineUpperStartMain
		{
			get { return _horizontalStripLineUpperStartMain; }
			set
			{
				SetProperty(ref _horizontalStripLineUpperStartMain, value);
			}
		}

		public bool IsVisibleHorizontalStripLineUpperMain
		{
			get { return _isVisibleHorizontalStripLineUpperMain; }
			set
			{
				SetProperty(ref _isVisibleHorizontalStripLineUpperMain, value);
			}
		}

		public string HorizontalStripLineUpperTextMain
		{
			get { return _horizontalStripLineUpperTextMain; }
			set
			{
				_horizontalStripLineUpperTextMain = value;
				OnPropertyChanged("HorizontalStripLineUpperTextMain");
			}
		}

		public Color ThresholdColor
		{
			get { return _thresholdColor; }
			set
			{
				_thresholdColor = value;
				OnPropertyChanged("ThresholdColor");
			}
		}

		public string YAxisTitleMain
		{
			get { return _yAxisTitleMain; }
			set
			{
				_yAxisTitleMain = value;
				OnPropertyChanged("YAxisTitleMain");
			}
		}

		public Color YAxisTitleColor
		{
			get { return _yAxisTitleColor; }
			set
			{
				_yAxisTitleColor = value;
				OnPropertyChanged("YAxisTitleColor");
			}
		}

		public double HorizontalStripLineWidthMain
		{
			get { return _horizontalStripLineWidthMain; }
			set { SetProperty(ref _horizontalStripLineWidthMain, value); }
		}
	}
}
