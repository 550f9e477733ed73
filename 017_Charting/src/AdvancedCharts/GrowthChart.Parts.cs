using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using NoDataState = PortfolioCharts.NoDataState;

namespace AdvancedCharts
{
    /// <summary>
    /// The growth chart's parts under the names its code gives them, over the chart's own objects: the main window
    /// (m_panels), the main layer and renderer (the series renderer), the balance scale (the price scale's settings),
    /// the time scale (the time scale's separators), the growth box (held switches: this chart shows its balance in
    /// the balance box), the crosshair (the grid renderer), the main style settings (the series renderer's properties)
    /// and the command executor (its chart type command).
    /// </summary>
    public partial class GrowthChart
    {
        protected MainLayerOptions m_mainLayer => mainLayer ?? (mainLayer = new MainLayerOptions());
        private MainLayerOptions mainLayer;

        protected ScaleView m_balanceChart => new ScaleView(this.PriceScaleSettings, scaleSwitches);

        protected ScaleView m_scaleX => new ScaleView(this.TimeScaleSettings, timeSwitches);

        private readonly ScaleSwitches scaleSwitches = new ScaleSwitches();
        private readonly ScaleSwitches timeSwitches = new ScaleSwitches();

        protected BoxSwitches m_grow => growBox ?? (growBox = new BoxSwitches());
        private BoxSwitches growBox;

        protected CrossHairView m_crossHair => new CrossHairView(this.GridRenderer);

        /// <summary>The main layer's held switch (a line at the last item's value; this chart draws it with its level renderer).</summary>
        protected sealed class MainLayerOptions
        {
            public bool ShowYLineForLastItem { get; set; }
        }

        /// <summary>A scale's held switches (its own axis, its labels, its line; these scales draw them as they are).</summary>
        protected sealed class ScaleSwitches
        {
            public bool ShowScaleX { get; set; } = true;
            public bool ShowScaleLabels { get; set; } = true;
            public bool ShowYLine { get; set; } = true;
        }

        /// <summary>A scale's grid and settings list (its settings object), and its held switches.</summary>
        protected sealed class ScaleView : ScaleGridView
        {
            private readonly ScaleSwitches switches;

            public ScaleView(object settings, ScaleSwitches switches) : base(settings)
            {
                this.switches = switches;
            }

            public bool ShowScaleX { get { return switches.ShowScaleX; } set { switches.ShowScaleX = value; } }
            public bool ShowScaleLabels { get { return switches.ShowScaleLabels; } set { switches.ShowScaleLabels = value; } }
            public bool ShowYLine { get { return switches.ShowYLine; } set { switches.ShowYLine = value; } }
        }

        /// <summary>A box's held switches (shown, its button shown).</summary>
        protected sealed class BoxSwitches
        {
            public bool ButtonVisible { get; set; }
            public bool Visible { get; set; }
        }

        /// <summary>The crosshair: its horizontal line is shown while it tracks; its value labels' format; its settings.</summary>
        protected sealed class CrossHairView
        {
            private readonly CrossHairRenderer renderer;

            public CrossHairView(CrossHairRenderer renderer) { this.renderer = renderer; }

            public bool ShowXLine => renderer != null && renderer.TrackHorizontal;

            public Func<double, string> ValueFormatter
            {
                get { return renderer?.priceFormatter; }
                set { if (renderer != null) renderer.priceFormatter = value; }
            }

            public ArrayList Properties => renderer != null ? renderer.Properties : new ArrayList();
        }
    }

    /// <summary>The growth chart's "no data" note over an empty chart (the statistics charts' texts).</summary>
    public static class ChartNotificationDrawer
    {
    }

    /// <summary>One point of the balance series: the day and the balance.</summary>
    public sealed class BalancePoint
    {
        public BalancePoint(DateTime date, double value)
        {
            Date = date;
            Value = value;
        }

        public DateTime Date { get; }

        public double Value { get; }
    }
}
