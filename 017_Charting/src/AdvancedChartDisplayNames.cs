using Charting;

/// <summary>
/// The chart's display switches as the chart panel's hot keys toggle them (grid, cross-hair,
/// legend). In the global namespace, so that the panel's pieces (which name the Charting
/// namespace only through an alias) reach these extension members.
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
}
