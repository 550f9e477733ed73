namespace Charting
{
    /// <summary>
    /// The value range of a series (its level 1) over the bars the window shows: the range the
    /// price scale of a series chart is drawn for.
    /// </summary>
    public class SeriesScaler : Scaler
    {
        private readonly ILevelSeries series;

        public SeriesScaler(ILevelSeries series)
        {
            this.series = series;
        }

        public bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = double.MaxValue;
            max = double.MinValue;
            int last = System.Math.Min(window.LastBar, series.Count - 1);
            for (int i = System.Math.Max(0, last - (int)window.VisibleBarCount); i <= last; i++)
            {
                double value = series.GetValue(i, 1);
                min = System.Math.Min(min, value);
                max = System.Math.Max(max, value);
            }
            return min <= max;
        }
    }
}
