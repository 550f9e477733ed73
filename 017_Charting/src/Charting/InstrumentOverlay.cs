/*
 * Draws a second instrument's price history over a chart as an overlay with its own renderer,
 * price scale renderer and chart window. Setting Instrument ends the old history subscription,
 * looks up the new instrument's data, resets the window's price bounds and subscribes again.
 * Dispose goes through that setter with null, then frees the line brush and pen.
 */
using AppCore;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.message;
using Localization;
using LorbeVik.Cache.Instruments;

namespace Charting {
    public partial class InstrumentOverlay : System.IDisposable, Side.ILevel2Listener {
        public bool IsActive {
            get {
                return isActive;
            }
            // Becoming active asks the window to rescale; setting the same value does nothing.
            set {
                if (value == isActive) return;
                this.isActive = value;
                if (isActive)
                    window.RequestAutoScale();
            }
        }
        public InstrumentDescription Instrument {
            get {
                return instrument;
            }
            set {
                UnsubscribeFromHistory();
                instrument = value;
                level2 = ((Level2Instrument)ServiceLocator.Get().Data.GetDataStore()).GetInstrumentData(instrument);

                window.PriceMax = window.PriceMin = 0.0;
                SubscribeToHistory();
            }
        }
        /// <summary>
        /// Subscribe and unsubscribe pick the subscription type by the same test on
        /// DefaultChartHistoryType, with 4 selecting the Renko timeframe. The pair matches only
        /// while that value stays the same in between.
        /// </summary>
        public void SubscribeToHistory() {
            level2?.SubscribeListener(this, level2.DefaultChartHistoryType == 4 ? SubscriptionType.ChartRenkoTimeframe : SubscriptionType.ChartTimeframe);
        }

        public AdvancedChartDrawingType DrawingType {
            get {
                return Renderer.DrawingType;
            }
            set {
                Renderer.DrawingType = value;
            }
        }
        public void UnsubscribeFromHistory() {
            level2?.UnsubscribeListener(this, level2.DefaultChartHistoryType == 4 ? SubscriptionType.ChartRenkoTimeframe : SubscriptionType.ChartTimeframe);
        }
        public System.Drawing.Color LineColor {
            get {
                return Renderer.LinePen.Color;
            }
            // Installs the new 2-pixel pen before disposing the old one, and replaces the brush in
            // the same step so both share one color.
            set {
                System.Drawing.Pen oldPen = Renderer.LinePen;
                Renderer.LinePen = new System.Drawing.Pen(value, 2f);
                oldPen?.Dispose();
                this.lineBrush?.Dispose();
                this.lineBrush = new System.Drawing.SolidBrush(value);
            }
        }
        public System.Drawing.SolidBrush LineBrush {
            get {
                return lineBrush;
            }
        }
        public System.Drawing.Brush PenBrush {
            get {
                return Renderer.LinePen.Brush;
            }
        }

        /// <summary>
        /// Creates the scale renderer before the window because the window takes it, then links it
        /// back to the window afterwards; the period calculator works on the chart's main series.
        /// </summary>
        public InstrumentOverlay(AdvancedChart2 chart) {
            this.isActive = true;
            this.isVisible = true;
            this.weight = 1;

            this.chart = chart;
            this.Renderer = new AdvancedChartRenderer(this.chart);
            this.scaleRenderer = new PriceScaleRenderer2(chart, chart.PriceScale, RendererKind.Overlay, null);
            this.scaleRenderer.ProcessingType = RealtimeProcessingType.ByBar;
            this.window = new MainChartWindow(null, null, this.scaleRenderer);
            this.window.QuoteListener = this;
            this.window.PeriodCalculator = new PeriodCalculator(this.window, chart.MainPanel.Series as CashSeries);
            this.window.Elements.Add(this.Renderer);
            this.scaleRenderer.Window = this.window;
            this.seriesSettings = new SeriesSettings(chart.ChartProperties);
            RefreshTheme();
        }
        public void Dispose() {
            this.chart = null;
            this.Instrument = null;
            this.lineBrush?.Dispose();
            this.lineBrush = null;
            Renderer.LinePen?.Dispose();
        }

        public void newQuote(QuoteMessage message) {
        }
        public void RefreshTheme() {
            Renderer.ThemeChanged();
        }
    }
}
