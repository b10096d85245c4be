using Syncfusion.SfChart.XForms;

namespace Core.Utility.Services
{
    /// <summary>
    /// Platform fix-ups of a chart that XAML cannot express (used on iOS for the strip lines).
    /// </summary>
    public interface IChartService
    {
        void UpdateStripLines(SfChart chart);
    }
}
