using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using NoDataState = PortfolioCharts.NoDataState;

namespace Charting2
{
    /// <summary>
    /// The drawdowns chart's parts under the names its code gives them, over the chart's own objects: the view's lock
    /// (the scroll lock), the series renderer, the percent scale (the price scale's settings) and the time scale (the
    /// time scale's separators and the navigator's scrolling), the navigator and the drawing tool panel, the crosshair
    /// (the grid renderer: its two track lines and its value labels), the watermark, the series style (the series
    /// renderer's properties), the chart's command executor (its chart type command) and the "no data" texts.
    /// </summary>
    public partial class PortfolioDrawDownsChart
    {
        protected internal ChartWatermark watermark;
        private NoDataState noDataState = NoDataState.Ready;

        protected ChartViewOptions ViewOptions => new ChartViewOptions(this);

        protected ScaleOptions PercentScale => new ScaleOptions(this.PriceScaleSettings, null);

        protected ScaleOptions TimeScale => new ScaleOptions(this.TimeScaleSettings, this.WindowsContainer?.Navigator);

        protected PanelSwitch ScrollPanel => new PanelSwitch(this.WindowsContainer?.Navigator);

        /// <summary>The drawing tools' panel: this chart has none of its own; the switch is held.</summary>
        protected PanelSwitch ToolPanel => toolPanel ?? (toolPanel = new PanelSwitch(null));
        private PanelSwitch toolPanel;

        protected CrossHairOptions CrossHair => new CrossHairOptions(this.GridRenderer);

        protected StyleOptions StyleSettings => new StyleOptions(this.CurrentSeriesRenderer);

        /// <summary>The chart's view lock: a locked view is not scrolled by the user (the navigator's scroll lock).</summary>
        protected sealed class ChartViewOptions
        {
            private readonly AdvancedChartControl chart;

            public ChartViewOptions(AdvancedChartControl chart) { this.chart = chart; }

            public bool IsLocked
            {
                get { return chart.WindowsContainer?.Navigator != null && !chart.WindowsContainer.Navigator.ScrollEnabled; }
                set
                {
                    if (chart.WindowsContainer?.Navigator == null)
                        return;
                    if (value)
                        chart.EnableScrollLock();
                    else
                        chart.DisableScrollLock();
                }
            }
        }

        /// <summary>
        /// A scale's options: its grid and its settings list (the scale's settings object); scrolling along the time
        /// scale is the navigator's. The scale's title, its sessions' marks and dragging the scale are held switches
        /// (these scales draw no title, no session marks and are not dragged).
        /// </summary>
        protected sealed class ScaleOptions
        {
            private readonly object settings;
            private readonly ChartScrollBar navigator;

            public ScaleOptions(object settings, ChartScrollBar navigator)
            {
                this.settings = settings;
                this.navigator = navigator;
            }

            public bool ShowTitle { get; set; }

            public bool ShowSessions { get; set; }

            public bool AllowDrag { get; set; }

            public bool AllowScroll
            {
                get { return navigator == null || navigator.ScrollEnabled; }
                set { if (navigator != null) navigator.ScrollEnabled = value; }
            }

            public bool GridVisible
            {
                get { return GetGrid(settings); }
                set { SetGrid(settings, value); }
            }

            public ArrayList Properties
            {
                get
                {
                    if (settings is ChartScaleSettings scale) return scale.Properties;
                    if (settings is TimeScaleSeparators time) return time.Properties;
                    return new ArrayList();
                }
            }

            private static bool GetGrid(object s)
            {
                if (s is CustomMarkingsIndicator price) return price.GridVisible;
                if (s is TimeScaleSeparators time) return time.GridVisible;
                return s is ChartScaleSettings scale && scale.ShowGrid;
            }

            private static void SetGrid(object s, bool visible)
            {
                if (s is CustomMarkingsIndicator price) price.GridVisible = visible;
                else if (s is TimeScaleSeparators time) time.GridVisible = visible;
                else if (s is ChartScaleSettings scale) scale.ShowGrid = visible;
            }
        }

        /// <summary>A panel of the chart that may be switched off and hidden (the navigator; none for the tools).</summary>
        protected sealed class PanelSwitch
        {
            private readonly ChartScrollBar navigator;
            private bool enabled = true;
            private bool visible = true;

            public PanelSwitch(ChartScrollBar navigator) { this.navigator = navigator; }

            public bool IsEnabled
            {
                get { return navigator != null ? navigator.ScrollEnabled : enabled; }
                set { if (navigator != null) navigator.ScrollEnabled = value; else enabled = value; }
            }

            public bool Visible
            {
                get { return navigator != null ? navigator.IsVisible : visible; }
                set { if (navigator != null) navigator.IsVisible = value; else visible = value; }
            }
        }

        /// <summary>The crosshair: shown while its track lines are on; its value labels' format; its settings.</summary>
        protected sealed class CrossHairOptions
        {
            private readonly CrossHairRenderer renderer;

            public CrossHairOptions(CrossHairRenderer renderer) { this.renderer = renderer; }

            public bool Enabled => renderer != null && (renderer.TrackHorizontal || renderer.TrackVertical);

            public Func<double, string> ValueFormatter
            {
                get { return renderer?.priceFormatter; }
                set { if (renderer != null) renderer.priceFormatter = value; }
            }

            public ArrayList Properties => renderer != null ? renderer.Properties : new ArrayList();
        }

        /// <summary>The series' style settings (the series renderer's properties).</summary>
        protected sealed class StyleOptions
        {
            private readonly AdvancedChartRenderer renderer;

            public StyleOptions(AdvancedChartRenderer renderer) { this.renderer = renderer; }

            public ArrayList Properties => renderer != null ? renderer.Properties : new ArrayList();
        }
    }

    /// <summary>One point of the drawdowns series: the day and the drawdown in percent.</summary>
    public sealed class DrawdownPoint
    {
        public DrawdownPoint(DateTime time, double value)
        {
            Time = time;
            Value = value;
        }

        public DateTime Time { get; }

        public double Value { get; }
    }

    /// <summary>The component name a chart is listed under (its settings and module name).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisplayComponentAttribute : Attribute
    {
        public DisplayComponentAttribute(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>
    /// A series filled with given bars (the statistics charts' series: no instrument, the period and history type
    /// given; ExportedHistorySeries takes no quotes).
    /// </summary>
    public class StatisticsSeries : Charting3.ExportedHistorySeries
    {
        public StatisticsSeries(LorbeVik.Cache.Instruments.InstrumentDescription instrument, int period, int historyType, object plan, bool onlyMainSession)
            : base(instrument, null, new Charting3.TimeFrameInfo(period, historyType, onlyMainSession), null, 0)
        {
        }
    }

    /// <summary>
    /// A bar made from a point of a statistics series: the values are time ticks, open, high, low, close (and a
    /// spare slot); the bar spans one interval from its time and closes at the interval's last tick, so that a day's
    /// bar closes on its own day (the time scale writes daily bars by their close).
    /// </summary>
    public class IntervalBarItem : Charting3.BaseInterval
    {
        public IntervalBarItem(double[] values, long interval, int offset)
        {
            LeftTicks = (long)values[0];
            RightTicks = LeftTicks + interval - 1;
            Values = new[] { values[1], values[4], values[2], values[3] };
        }
    }

    /// <summary>The "no data" texts of the statistics charts and how they are drawn over an empty chart.</summary>
    public static class ListHolder
    {
        private static string loadingText = string.Empty;
        private static string noDataText = string.Empty;

        /// <summary>Takes the texts again in the current language.</summary>
        public static void Reload()
        {
            loadingText = Localization2.Translate("panel.PortfolioManagement.Chart.LoadingData");
            noDataText = Localization2.Translate("panel.PortfolioManagement.Chart.NoData");
        }

        /// <summary>The state's text centred over the chart (nothing while the data is ready).</summary>
        public static void DrawDepthNoData(Graphics gr, AdvancedChartControl chart, NoDataState state)
        {
            if (gr == null || chart == null || state == NoDataState.Ready)
                return;
            if (string.IsNullOrEmpty(noDataText))
                Reload();
            string message = state == NoDataState.Loading ? loadingText : noDataText;
            if (string.IsNullOrEmpty(message))
                return;
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                gr.DrawString(message, chart.Font, ThemeManager.Instance.ActiveTheme.Brushes.ContentTextBrush, chart.ClientRectangle, format);
            }
        }
    }

    /// <summary>The series' names the statistics charts use.</summary>
    public static class StatisticsChartNames
    {
        /// <summary>The length of one bar of the series (its period in minutes, in ticks).</summary>
        public static long GetTimeInterval(this Charting3.ChartHost series)
        {
            int period = series != null ? series.Period : 0;
            return TimeSpan.FromMinutes(Math.Max(period, 1)).Ticks;
        }
    }
}
