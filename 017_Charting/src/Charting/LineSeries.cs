/*
 * Plots one point per entry of a series and reports that series' value range, deferring the range
 * to Owner when one is set.
 */
using System.Drawing;
using System;

namespace Charting
{
    public class LineSeries : BiColorLineSeries
    {
        public LineSeries(int line) : base(line)
        {
        }

        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            if (Owner != null)
            {
                return Owner.FindMinMax(out min, out max, window);
            }

            // Both extremes start at 0, so the range always includes zero: values 5, 7 and 9 give
            // min 0 and max 9. With no data it returns false with 0..0.
            min = 0;
            max = 0;

            if (Series == null || Series.Count == 0 || Series.Length == 0)
            {
                return false;
            }

            var count = Series.Count;
            for (int i = 0; i < count; i++)
            {
                var value = Series.GetValue(i, LineIndex);

                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }

            return true;
        }

        protected override PointF[] GetPoints(ChartWindow window)
        {
            if (Series == null)
            {
                return new PointF[] { };
            }

            // One point per entry in series order; a null series gives an empty array rather than
            // null.
            var points = new PointF[Series.Count];

            for (int i = 0; i < Series.Count; i++)
            {
                points[i] = GetPoint(i, window);
            }

            return points;
        }
    }
}
