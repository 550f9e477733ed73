using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    /// <summary>
    /// What a chart hands its renderers for one paint: the chart, its instrument and account, the
    /// main series renderer, the mouse, the price scale layout, the render switches, and the lists
    /// renderers add price labels to (drawn after all renderers, on top).
    /// </summary>
    public class DrawParams
    {
        public AdvancedChartControl Chart;
        public Trading.Orders.IInstrument Instrument;
        public com.TalnoNor.Trading.cache.Account Account;
        public AdvancedChartRenderer SeriesRenderer;
        public Font Font;
        public Point MouseLocation;
        public Control Panel;
        public Rectangle ChartRect;
        public LayoutInfo LayoutInfo;
        public List<ChartDrawItem> Labels = new List<ChartDrawItem>();
        public List<PriceLabel> Pointers = new List<PriceLabel>();

        /// <summary>
        /// Per-pass switches (how the current window's renderers draw, whether tools show, ...).
        /// </summary>
        public Dictionary<RenderKey, DrawMode> Properties = new Dictionary<RenderKey, DrawMode>();
        /// <summary>The bar statistics table's layout (the chart's table layout, else this paint's).</summary>
        public LayoutInfo screenWidth => Chart?.TableLayout ?? LayoutInfo;
        public CashItemSettings Settings => SeriesRenderer?.Settings;
        public double HoverXValue => Chart != null ? Chart.HoverValueX : 0d;
        public double HoverYValue => Chart != null ? Chart.HoverValueY : 0d;

        public DrawParams Clone()
        {
            DrawParams copy = (DrawParams)MemberwiseClone();
            copy.Properties = new Dictionary<RenderKey, DrawMode>(Properties);
            return copy;
        }
    }
}
