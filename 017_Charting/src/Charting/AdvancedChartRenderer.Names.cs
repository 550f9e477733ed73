using System.Drawing;
using com.TalnoNor.Trading.AdvancedChartNamespace;

namespace Charting
{
    /// <summary>
    /// The chart reaches the series renderer's style, its profile letters' font and its loading
    /// state under these names.
    /// </summary>
    public partial class AdvancedChartRenderer
    {
        /// <summary>The series the renderer draws, as the chart's main series (the asset returns renderer's name).</summary>
        public ChartSeries2 MainSeries => Series as ChartSeries2;

        /// <summary>The renderer's bars are still being loaded (the chart sets it while an overlay loads).</summary>
        public bool IsLoading { get; set; }

    }
}
