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

        public LayoutInfo Layout => LayoutInfo;
        /// <summary>The bar statistics table's layout (the chart's table layout, else this paint's).</summary>
        public LayoutInfo screenWidth => Chart?.TableLayout ?? LayoutInfo;
        public Font LabelFont => Font;
        public Dictionary<RenderKey, DrawMode> Options => Properties;
        public Dictionary<RenderKey, DrawMode> RenderOptions => Properties;
        public Dictionary<RenderKey, DrawMode> RenderValues => Properties;
        public Dictionary<RenderKey, DrawMode> chartVisualProperties => Properties;
        public List<ChartDrawItem> PriceLabels => Labels;
        public List<ChartDrawItem> Plates => Labels;
        public List<ChartDrawItem> Markers => Labels;
        public List<ChartDrawItem> volumeData => Labels;
        public List<ChartDrawItem> esz => Labels;
        public Point MousePoint => MouseLocation;
        public AdvancedChartRenderer Renderer => SeriesRenderer;

        /// <summary>
        /// The main series' renderer under the names the renderers and tools use for it (its
        /// Series is the chart's main ChartSeries2, its Settings the series settings).
        /// </summary>
        public AdvancedChartRenderer ess => SeriesRenderer;
        /// <summary>The series renderer the drawing is for (the indicators renderer points a copy at each overlay's).</summary>
        public AdvancedChartRenderer Series { get { return SeriesRenderer; } set { SeriesRenderer = value; } }
        public AdvancedChartRenderer MainSeries => SeriesRenderer;
        public AdvancedChartRenderer mainItem => SeriesRenderer;
        public AdvancedChartRenderer mainSeries => SeriesRenderer;
        public AdvancedChartRenderer seriesItem => SeriesRenderer;
        public AdvancedChartControl chart => Chart;
        public AdvancedChartControl ChartInfo => Chart;
        public AdvancedChartRenderer Context => SeriesRenderer;
        public AdvancedChartRenderer SeriesItem => SeriesRenderer;
        public AdvancedChartRenderer minuteSeriesData => SeriesRenderer;
        public AdvancedChartRenderer SeriesData => SeriesRenderer;
        public AdvancedChartRenderer DataSource => SeriesRenderer;
        public AdvancedChartRenderer Source => SeriesRenderer;
        public AdvancedChartRenderer TimeScaleEngine => SeriesRenderer;
        public AdvancedChartRenderer DrawingAreaContext => SeriesRenderer;
        public AdvancedChartRenderer ChartArea => SeriesRenderer;
        public AdvancedChartRenderer ChartControl => SeriesRenderer;
        public AdvancedChartRenderer indicatorSerie => SeriesRenderer;
        public AdvancedChartRenderer MainData => SeriesRenderer;
        public AdvancedChartRenderer Info => SeriesRenderer;
        public CashItemSettings Settings => SeriesRenderer?.Settings;
        /// <summary>The main series' settings under the ruler's hashed name.</summary>
        public CashItemSettings esx => Settings;

        /// <summary>
        /// The chart's instrument and account under other names.
        /// </summary>
        public Trading.Orders.IInstrument esq => Instrument;
        /// <summary>The instrument under the custom volume profile's name (it builds and draws its levels with it, as the profile renderer does).</summary>
        public Trading.Orders.IInstrument dateComparer => Instrument;
        public Trading.Orders.IInstrument instrument => Instrument;
        public Trading.Orders.IInstrument YAxisInstrument => Instrument;
        public Trading.Orders.IInstrument PanelCalculator => Instrument;
        public Trading.Orders.IInstrument Formatter => Instrument;
        public com.TalnoNor.Trading.cache.Account esr => Account;
        public AdvancedChartControl chartControl => Chart;

        /// <summary>
        /// The mouse: its position on the control and the time (x) and value (y) under it in the
        /// window it is over (0 outside the windows).
        /// </summary>
        public Point MousePosition => MouseLocation;
        public Point MouseCoordinate => MouseLocation;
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
