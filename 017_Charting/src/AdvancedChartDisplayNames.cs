using Charting;

/// <summary>
/// Names other parts reach on the chart from outside the Charting namespace: the display
/// switches the chart panel's hot keys toggle (grid, cross-hair, legend), and what the main
/// window asks of each chart on its forms (instrument, data key, action processor). In the
/// global namespace, so that files which name the Charting namespace only through an alias, or
/// not at all, reach these extension members.
/// </summary>
public static class AdvancedChartDisplayNames
{
    extension(AdvancedChartControl chart)
    {
        /// <summary>The chart's display switches: the chart itself.</summary>
        public AdvancedChartControl Display => chart;

        /// <summary>The grid: on while either grid is on; setting it sets both (as ToggleGrid).</summary>
        public bool ShowGrid
        {
            get { return chart.PriceScaleSettings.GridVisible || chart.TimeScaleSettings.GridVisible; }
            set { chart.PriceScaleSettings.GridVisible = value; chart.TimeScaleSettings.GridVisible = value; chart.RequestRedraw(); }
        }

        /// <summary>The cross-hair's tracking lines (TrackCursorInvert flips both).</summary>
        public bool ShowCrosshair
        {
            get { return chart.GridRenderer != null && (chart.GridRenderer.TrackHorizontal || chart.GridRenderer.TrackVertical); }
            set { if (chart.GridRenderer != null) { chart.GridRenderer.TrackHorizontal = value; chart.GridRenderer.TrackVertical = value; } chart.RequestRedraw(); }
        }

        /// <summary>The legend: the plate toolbars of the chart's windows (series, overlay and indicator plates).</summary>
        public bool IsLegendVisible()
        {
            PlateToolbar toolbar = chart.MainWindow2?.FindPrimaryRenderer<PlateToolbar>();
            return toolbar == null || toolbar.Visible;
        }

        public void SetLegendVisible(bool visible)
        {
            foreach (ChartWindow window in chart.WindowsContainer.Windows2)
            {
                PlateToolbar toolbar = window.FindPrimaryRenderer<PlateToolbar>();
                if (toolbar != null)
                    toolbar.Visible = visible;
            }
            chart.RequestRedraw();
        }
    }

    extension(ChartControl chart)
    {
        /// <summary>The chart's instrument (the main window finds the charts showing an instrument by it).</summary>
        public Trading.Orders.IInstrument GetChartInstrument() { return (chart as AdvancedChartControl)?.CurrentInstrument; }

        /// <summary>
        /// The key of the chart's bars: charts with the same instrument and time frame share one bar
        /// store (the quote cache's key), so a refresh is sent to one of them.
        /// </summary>
        public string GetChartUniqueKey()
        {
            AdvancedChartControl advancedChart = chart as AdvancedChartControl;
            if (advancedChart == null || advancedChart.CurrentInstrument == null)
                return string.Empty;
            return TradeHistory.QuoteCache.BuildCacheKey(advancedChart.CurrentInstrument.InstrumentDescription, advancedChart.CurrentTimeFrame, true);
        }

        /// <summary>The chart's action processor (its menu commands).</summary>
        public ChartActionProcessor mMenu => (chart as AdvancedChartControl)?.ActionProcessor;
    }
}
