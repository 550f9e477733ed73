/*
 * A line indicator that computes its value range and screen points from its own series data, or
 * takes the range from a linked series when one is set.
 */
using System;
using System.Drawing;
using Charting;

public class SeriesLine : BicolorLineIndicator
{
    public SeriesLine(int line) : base(line)
    {
    }

    public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
    {
        // A linked series takes precedence, so this line uses that series' range.
        if (linkedSeries != null)
        {
            return linkedSeries.FindMinMax(out min, out max, window);
        }
        // min and max start at 0, so the range always includes zero; for example, values from 5 to
        // 8 give a range of 0 to 8.
        min = 0.0;
        max = 0.0;
        // With no data, the method returns false and leaves a range of 0 to 0.
        if (seriesData == null || seriesData.Count == 0 || seriesData.Length == 0)
        {
            return false;
        }
        int count = seriesData.Count;
        for (int i = 0; i < count; i++)
        {
            // Only the column at valueIndex is scanned.
            double value = seriesData.GetValue(i, valueIndex);
            min = Math.Min(min, value);
            max = Math.Max(max, value);
        }
        return true;
    }

    protected override PointF[] GetPoints(ChartWindow2 window)
    {
        if (seriesData == null)
        {
            return new PointF[0];
        }
        // The array holds one point per data item, in data order.
        PointF[] array = new PointF[seriesData.Count];
        for (int i = 0; i < seriesData.Count; i++)
        {
            array[i] = GetPoint(i, window);
        }
        return array;
    }
}
