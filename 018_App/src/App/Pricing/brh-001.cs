using System.Collections.Generic;

namespace App.Pricing
{
    /// <summary>
    /// Класс описывает набор точек
    /// для графика кривой формирования волатильности
    /// </summary>
    public class PlotSeries
    {
        /// <summary>
        /// Series of points for one chart curve.
        /// </summary>
        public List<PlotPoint> Points;

        public PlotSeries()
        {
            Points = new List<PlotPoint>();
        }

        public void AddPoint(PlotPoint item)
        {
            // Callers may also add directly to Points, which bypasses this null check.
            if (Points != null)
                Points.Add(item);
        }
    }

    /// <summary>
    /// Класс описывает именованную точку для графиков и хранения
    /// </summary>
    public struct PlotPoint
    {
        public double X;
        public double Y;
        public string Label;

        public PlotPoint(double x, double y, string str = null)
        {
            this.X = x;
            this.Y = y;
            this.Label = str;
        }

        /// <summary>
        /// True only for the exact origin. Both coordinates must be 0.
        /// </summary>
        public bool IsZero => X == 0 && Y == 0;
    }

    /// <summary>
    /// Класс описывает запись по дате экспирации
    /// </summary>
    public struct ExpiryRecord
    {
        /// <summary>
        /// Pairs an expiry date with two values plotted against it.
        /// </summary>
        public OrderTypes.ExpiryDate Expiry;
        public double Y;
        public double Z;

        public ExpiryRecord(OrderTypes.ExpiryDate x, double y, double z)
        {
            this.Expiry = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
