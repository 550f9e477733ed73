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

        /// <summary>The font of the market-profile letters (the chart's zoom steps are measured with it).</summary>
        public Font LabelFont => profileFont;

        /// <summary>The renderer's bars are still being loaded (the chart sets it while an overlay loads).</summary>
        public bool IsLoading { get; set; }

        public System.Drawing.Pen UpBarPen => dotUpPen;
        public System.Drawing.Pen DownBarPen => dotDownPen;
        /// <summary>The candle pens under the script plate's names (it recolours a marked bar's candle):
        /// up outline, up wick, down wick, down outline, doji.</summary>
        public System.Drawing.Pen dhw { get { return upBorderPen; } set { upBorderPen = value; } }
        public System.Drawing.Pen diu { get { return wickUpPen; } set { wickUpPen = value; } }
        public System.Drawing.Pen dit { get { return wickDownPen; } set { wickDownPen = value; } }
        public System.Drawing.Pen dhz { get { return downBorderPen; } set { downBorderPen = value; } }
        public System.Drawing.Pen dhy { get { return dojiPen; } set { dojiPen = value; } }
        public System.Drawing.Pen HistogramPen => histogramLinePen;
        public System.Drawing.Drawing2D.ColorBlend HistogramFill => forestBlend;
    }
}
