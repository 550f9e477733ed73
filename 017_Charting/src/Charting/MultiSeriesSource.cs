using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// The value range (level 1) of all points of several x/y series: the range the value scale of
    /// an x/y chart with more than one line is drawn for.
    /// </summary>
    public class MultiSeriesSource : Scaler
    {
        private readonly List<ChartSeries> series;

        public MultiSeriesSource(List<ChartSeries> series)
        {
            this.series = series;
        }

        public bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = double.MaxValue;
            max = double.MinValue;
            foreach (ChartSeries item in series)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    double value = item.GetValue(i, 1);
                    min = System.Math.Min(min, value);
                    max = System.Math.Max(max, value);
                }
            }
            return min <= max;
        }
    }
}
