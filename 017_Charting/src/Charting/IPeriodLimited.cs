using System;

namespace Charting
{
    /// <summary>
    /// The coordinate mapper of a chart window over its series (ChartWindow.Converter): x is the
    /// bar index (times through the series' bar times), y the price through the window's min and
    /// pixels-per-price. Number(time) gives the (fractional) bar index of a time, which the date
    /// ranges use to measure a range in bars.
    /// </summary>
    public class IPeriodLimited : SeriesPointsConverter
    {
        private readonly ChartSeries2 series;

        public IPeriodLimited(ChartWindow window, ChartSeries2 series)
            : base(window, series)
        {
            this.series = series;
        }

        public ChartSeries2 Series => series;

        /// <summary>The bar index of a time (fractional between bars); -1 without a series.</summary>
        public double Number(decimal time)
        {
            if (series == null || series.Count == 0)
                return -1;
            return series.TimeToIndex(time);
        }

        public override double TimeToBar(decimal timeX)
        {
            return Number(timeX);
        }

        public override double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            if (series == null || series.Count == 0 || Window == null)
                return 0;
            double index = series.TimeToIndex(timeX, settings);
            return Window.PlotBounds.X + (index - Window.FirstIndex) * Window.BarWidth;
        }

        public override decimal ScreenXToTimePoint(double x)
        {
            if (series == null || series.Count == 0 || Window == null || Window.BarWidth <= 0)
                return 0;
            double index = (x - Window.PlotBounds.X) / Window.BarWidth + Window.FirstIndex;
            return series.IndexToTime(index);
        }
    }
}
