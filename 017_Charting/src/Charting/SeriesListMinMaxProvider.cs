/*
 * Finds the vertical range of a list of line series within a window's visible X range. Points
 * inside the range contribute all their value columns. Where a series crosses the left or right
 * edge, the value at that edge is interpolated linearly from the two points around it, so a line
 * that leaves the screen still fits inside the range.
 */
using System;
using System.Collections.Generic;

namespace Charting
{
    public class SeriesListMinMaxProvider : MinMaxProvider, IDisposable
    {
        private List<DataSeries> series;

        public SeriesListMinMaxProvider(List<DataSeries> series)
        {
            this.series = series;
        }

        public bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = double.MaxValue;
            max = double.MinValue;

            // X values at the plot's left and right edges, used as interpolation points.
            double minX = (double)window.PointsConverter.PixelToTime(window.ClientRectangle.X);
            double maxX = (double)window.PointsConverter.PixelToTime(window.ClientRectangle.Right);

            foreach (DataSeries sersie in series)
            {
                if (sersie.Count == 0)
                {
                    continue;
                }

                bool needAdd = true;

                for (int i = 0; i < sersie.Count; i++)
                {
                    bool isInside = window.IsContainX(sersie, i);

                    if (!isInside)
                    {
                        // At the first point outside after an inside one, the line's value at the
                        // right edge is added.
                        if (needAdd && i > 0)
                        {
                            AddBorders(sersie, i, maxX, ref min, ref max);
                        }
                        else if (!needAdd && i > 0 && sersie.GetValue(i, 0) > maxX && sersie.GetValue(i - 1, 0) < minX)
                        {
                            AddBorders(sersie, i, minX, ref min, ref max);
                            AddBorders(sersie, i, maxX, ref min, ref max);
                        }

                        needAdd = false;
                        continue;
                    }

                    for (int j = 1; j < sersie.Length; j++)
                    {
                        double valuePoint = sersie.GetValue(i, j);
                        min = Math.Min(min, valuePoint);
                        max = Math.Max(max, valuePoint);

                        // An inside point after an outside one adds the line's value at the left
                        // edge.
                        if (!needAdd && i > 0)
                            AddBorders(sersie, i, minX, ref min, ref max);
                    }
                    needAdd = true;
                }
            }

            // Returns false when nothing was found; min and max then stay at their seed
            // values.
            return min <= max;
        }

        private void AddBorders(DataSeries serie, int index, double x, ref double min, ref double max)
        {
            double currX = serie.GetValue(index - 1, 0);
            double currY = serie.GetValue(index - 1, 1);
            double nextX = serie.GetValue(index, 0);
            double nextY = serie.GetValue(index, 1);
            // Example: points (10, 2) and (20, 6) interpolated at x = 15 give 2 + 5 × 4 / 10 = 4.
            double value = currY + (x - currX) * (nextY - currY) / (nextX - currX);
            min = Math.Min(min, value);
            max = Math.Max(max, value);
        }

        /// <summary>
        /// Clears the series list.
        /// </summary>
        public void Dispose()
        {
            // The constructor stored the caller's list itself rather than a copy, so this empties
            // the caller's list too.
            series.Clear();
        }
    }
}
