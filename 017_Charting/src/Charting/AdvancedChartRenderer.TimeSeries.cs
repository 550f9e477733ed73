using System;

namespace Charting
{
    /// <summary>The main series' renderer as the chart panel's time series drawing (its zoom-to-fit-all action).</summary>
    public partial class AdvancedChartRenderer : IAdvancedChartTimeSeriesDrawings
    {
        private ChartWindow rangeWindow;

        private Charting3.ChartHost SeriesBars => (this.Series as ChartSeries2)?.CashItem;

        public bool CheckInstrument()
        {
            return SeriesBars?.InstrumentDescription != null;
        }

        public bool CheckTimeFrame()
        {
            var bars = SeriesBars;
            return bars != null && bars.Count > 0;
        }

        /// <summary>All bars fitted into the window (with fitAll set; else the window keeps its zoom), the last bar at the right edge.</summary>
        public void SetDeafaultRange(ChartWindow area, bool fitAll)
        {
            var bars = SeriesBars;
            if (area == null || bars == null || bars.Count == 0)
                return;
            rangeWindow = area;
            if (fitAll)
            {
                int width = Math.Max(1, area.ClientRectangle.Width);
                area.SetZoomScale(Math.Max(1, width / bars.Count));
            }
            area.LastBar = bars.Count - 1;
            area.RequestAutoscale();
        }

        /// <summary>The window follows the latest bar again.</summary>
        public void ResumeAutoPaning()
        {
            var bars = SeriesBars;
            if (rangeWindow != null && bars != null && bars.Count > 0)
            {
                rangeWindow.LastBar = bars.Count - 1;
            }
        }
    }
}
