using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The chart panel's time-and-sales side panel settings: shown or not, where it docks, and how the chart shows
    /// the trades over its bars (as an indicator or as the bar analysis), with the indicator's own settings.
    /// </summary>
    public class TimeSalesSideSettings
    {
        public bool IsVisible { get; set; }
        public DockStyle Dock { get; set; } = DockStyle.Right;
        public AnalysisDisplayMode AnalysisMode { get; set; } = AnalysisDisplayMode.BarAnalysis;
        /// <summary>The settings the time-and-sales indicator is made with (held for it; none until set).</summary>
        public object IndicatorSettings { get; set; }
    }
}
