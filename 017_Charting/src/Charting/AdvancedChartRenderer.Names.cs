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
        /// <summary>How the bars are drawn (candles, bars, line ...).</summary>
        public AdvancedChartDrawingType DrawingType
        {
            get { return drawingType; }
            set { drawingType = value; }
        }

        /// <summary>The font of the market-profile letters (the chart's zoom steps are measured with it).</summary>
        public Font LabelFont => profileFont;

        /// <summary>The renderer's bars are still being loaded (the chart sets it while an overlay loads).</summary>
        public bool IsLoading { get; set; }
    }
}
