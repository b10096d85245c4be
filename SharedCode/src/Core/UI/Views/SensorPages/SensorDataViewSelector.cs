/*
 * Supplies Xamarin.Forms data templates for sensor data items, building them once in the
 * constructor so each selection reuses the same template instances.
 */
using Core.Utility.Chart;
using Xamarin.Forms;

namespace Core.UI.Views.SensorPages {
    public class SensorDataViewSelector : DataTemplateSelector {
        private readonly DataTemplate templateOne;
        private readonly DataTemplate templateTwo;
        private readonly DataTemplate templateThree;
        private readonly DataTemplate templateFour;

        public SensorDataViewSelector () {
            templateOne = new DataTemplate (typeof (SensorDetailView));
            templateTwo = new DataTemplate (typeof (ChartGraphView));
            templateThree = new DataTemplate (typeof (ChartGraphView));
            templateFour = new DataTemplate (typeof (ChartGraphView));
        }

        /// <summary>
        /// Ignores both the item and the container, so every item is rendered as a
        /// SensorDetailView.
        /// </summary>
        protected override DataTemplate OnSelectTemplate (object item, BindableObject container) {
            return templateOne;
        }
    }
}
