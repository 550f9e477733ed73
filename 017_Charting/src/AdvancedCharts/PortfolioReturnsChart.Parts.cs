using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using NoDataState = PortfolioCharts.NoDataState;

namespace AdvancedCharts
{
    /// <summary>How the returns chart aggregates the returns: per day or per month.</summary>
    public enum AggregationType
    {
        Daily,
        Monthly
    }

    /// <summary>
    /// The returns chart's parts under the names its code gives them, over the chart's own objects: the view options
    /// (percent mode, held: the values are returns already and the formatters show them as percents), the crosshair
    /// (the grid renderer), the price grid (the price scale's settings), the time scale (the time scale's separators
    /// and the navigator), the overlay and secondary scales (held switches: this chart has no such scales), the main
    /// indicator / renderer (the series renderer), the render state and the layout.
    /// </summary>
    public partial class PortfolioReturnsChart
    {
        protected ReturnsViewOptions ViewOptions => viewOptions;
        private readonly ReturnsViewOptions viewOptions = new ReturnsViewOptions();

        protected ReturnsCrossHair CrossHair => new ReturnsCrossHair(this.GridRenderer);

        protected ReturnsScale PriceGrid => new ReturnsScale(this.PriceScaleSettings, null, priceSwitches);

        protected ReturnsScale TimeScale => new ReturnsScale(this.TimeScaleSettings, this.WindowsContainer?.Navigator, timeSwitches);

        private readonly ReturnsScaleSwitches priceSwitches = new ReturnsScaleSwitches();
        private readonly ReturnsScaleSwitches timeSwitches = new ReturnsScaleSwitches();

        protected ScaleSwitch OverlayScale => overlayScale;
        private readonly ScaleSwitch overlayScale = new ScaleSwitch();

        protected ScaleSwitch SecondaryScale => secondaryScale;
        private readonly ScaleSwitch secondaryScale = new ScaleSwitch();

        protected ChartIndicatorBase MainIndicator => this.CurrentSeriesRenderer;

        protected ChartScreens ScreenManager => new ChartScreens();

        protected sealed class ReturnsViewOptions
        {
            public bool PercentMode { get; set; }
        }

        /// <summary>The crosshair: tracking while its lines are on; its value labels' format; its settings.</summary>
        protected sealed class ReturnsCrossHair
        {
            private readonly CrossHairRenderer renderer;

            public ReturnsCrossHair(CrossHairRenderer renderer) { this.renderer = renderer; }

            public bool Tracking => renderer != null && (renderer.TrackHorizontal || renderer.TrackVertical);

            public Func<double, string> PriceFormatter
            {
                get { return renderer?.priceFormatter; }
                set { if (renderer != null) renderer.priceFormatter = value; }
            }

            public ArrayList Properties => renderer != null ? renderer.Properties : new ArrayList();
        }

        /// <summary>A scale's held switches (labels, session breaks, the date format of its labels).</summary>
        protected sealed class ReturnsScaleSwitches
        {
            public bool ShowLabels { get; set; } = true;
            public bool ShowSessionBreaks { get; set; } = true;
            public string DateFormat { get; set; }
        }

        /// <summary>A scale: its grid and settings list (its settings object), its scroll bar (the navigator), its held switches.</summary>
        protected sealed class ReturnsScale : ScaleGridView
        {
            private readonly ChartScrollBar navigator;
            private readonly ReturnsScaleSwitches switches;

            public ReturnsScale(object settings, ChartScrollBar navigator, ReturnsScaleSwitches switches) : base(settings)
            {
                this.navigator = navigator;
                this.switches = switches;
            }

            public bool ShowLabels { get { return switches.ShowLabels; } set { switches.ShowLabels = value; } }

            public bool ShowSessionBreaks { get { return switches.ShowSessionBreaks; } set { switches.ShowSessionBreaks = value; } }

            public string DateFormat { get { return switches.DateFormat; } set { switches.DateFormat = value; } }

            public bool ShowScrollBar
            {
                get { return navigator == null || navigator.IsVisible; }
                set { if (navigator != null) navigator.IsVisible = value; }
            }
        }

        /// <summary>A scale this chart does not have: whether it may be shown and is shown (held).</summary>
        protected sealed class ScaleSwitch
        {
            public bool CanShow { get; set; }
            public bool Visible { get; set; }
        }
    }

    /// <summary>A chart scale's grid switch and settings list, over its settings object (the price scale's markings,
    /// the time scale's separators or a scale's settings).</summary>
    public class ScaleGridView
    {
        private readonly object settings;

        public ScaleGridView(object settings)
        {
            this.settings = settings;
        }

        public bool GridVisible
        {
            get
            {
                if (settings is CustomMarkingsIndicator price) return price.GridVisible;
                if (settings is TimeScaleSeparators time) return time.GridVisible;
                return settings is ChartScaleSettings scale && scale.ShowGrid;
            }
            set
            {
                if (settings is CustomMarkingsIndicator price) price.GridVisible = value;
                else if (settings is TimeScaleSeparators time) time.GridVisible = value;
                else if (settings is ChartScaleSettings scale) scale.ShowGrid = value;
            }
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
    }

    /// <summary>Distinct colours for the assets of the returns breakdown: hues a golden angle apart, one per position.</summary>
    public class ColorPalette
    {
        public Color GetColor(int index)
        {
            double hue = (index * 137.508) % 360.0;
            return FromHsv(hue, 0.65, 0.9);
        }

        private static Color FromHsv(double hue, double saturation, double value)
        {
            int sector = (int)Math.Floor(hue / 60) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);
            int v = (int)Math.Round(value * 255);
            int p = (int)Math.Round(value * (1 - saturation) * 255);
            int q = (int)Math.Round(value * (1 - f * saturation) * 255);
            int t = (int)Math.Round(value * (1 - (1 - f) * saturation) * 255);
            switch (sector)
            {
                case 0: return Color.FromArgb(v, t, p);
                case 1: return Color.FromArgb(q, v, p);
                case 2: return Color.FromArgb(p, v, t);
                case 3: return Color.FromArgb(p, q, v);
                case 4: return Color.FromArgb(t, p, v);
                default: return Color.FromArgb(v, p, q);
            }
        }
    }

    /// <summary>
    /// The returns series the returns chart is given (the server's aggregated returns): a period's return at its day;
    /// per day, per month, and per asset (an asset's return at a day: its tradable id and route id).
    /// </summary>
    public static class ReturnNonFixedAggregatedLineSeries
    {
        public class PeriodReturn
        {
            public DateTime day;
        }

        public class DayReturn : PeriodReturn
        {
            public double totalReturn;
        }

        public class MonthReturn : PeriodReturn
        {
            public double totalReturn;
        }

        public class InstrumentClassReturn : DayReturn
        {
            public long iid;
            public int rid;
        }
    }

    /// <summary>How grave an error reported by a chart is.</summary>
    public enum ErrorMessageLevel
    {
        LowCritical,
        Critical
    }

    /// <summary>The returns chart's names on the program's objects.</summary>
    public static class PortfolioReturnsChartNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            /// <summary>A chart's error report: written to the program's log under its key and level.</summary>
            public static void ShowErrorMessage(string key, string message, ErrorMessageLevel level)
            {
                com.TalnoNor.Trading.util.Utils.LogException(new Exception(key + " (" + level + "): " + message));
            }
        }

        extension(ChartWindow window)
        {
            /// <summary>The bars' width steps run from min to max (12 even steps, the window's fixed zoom steps).</summary>
            public void SetZoomRange(int min, int max)
            {
                window.SetFixedZoomSteps(min, (int)Math.Ceiling(Math.Max(0, max - min) / 11.0));
            }

            /// <summary>The value scale fitted to the visible values once, even while the scale is manual.</summary>
            public void ApplyAutoScale()
            {
                bool auto = window.AutoScale;
                window.AutoScale = true;
                window.Chart?.CalculateMinMax();
                window.AutoScale = auto;
            }
        }
    }

    /// <summary>The returns chart's "no data" note over an empty chart (the statistics charts' texts).</summary>
    public static class NoDataPainter
    {
    }

    /// <summary>The screens a chart opens.</summary>
    public enum AppScreen
    {
        ErrorScreen
    }

    /// <summary>
    /// Opens a chart's screens: the error screen asks its question (message, caption) with Yes / No and runs its
    /// action on Yes (the box shows its own Yes / No captions; the yes / no texts handed along are not used).
    /// </summary>
    public sealed class ChartScreens
    {
        public void ShowScreen(AppScreen screen, Hashtable args)
        {
            if (screen != AppScreen.ErrorScreen || args == null)
                return;
            string message = args["message"] as string ?? string.Empty;
            string caption = args["caption"] as string;
            if (Dialogs.MessageBoxes.ShowMessage(message, caption, Dialogs.PromptButtons.YesNo, Dialogs.PromptIcon.Question) == Dialogs.PromptResult.Yes)
                (args["action"] as Action)?.Invoke();
        }
    }
}
