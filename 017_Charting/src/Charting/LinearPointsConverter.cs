/*
 * Maps between data coordinates and the pixels of a window's client rectangle by plain linear
 * scaling between fixed X and Y bounds. The bounds come either from the caller or from a scan over
 * every point of a list of series, and the window's GetMinMaxPrice may adjust the Y bounds. Every
 * conversion reads the window's current ClientRectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    // Converts logical coordinates to physical coordinates based on min and max values
    public partial class LinearPointsConverter : ICoordinateMapper
    {
        private double minX;
        private double maxX;
        private double minY;
        private double maxY;

        public LinearPointsConverter(double minX, double maxX, double minY, double maxY, ChartWindow window)
        {
            this.minX = minX;
            this.maxX = maxX;
            this.minY = minY;
            this.maxY = maxY;
            Window = window;
        }

        /// <summary>
        /// Column 0 of each point is X and column 1 is Y. When no series has points, the bounds
        /// keep their default of zero.
        /// </summary>
        public LinearPointsConverter(List<DataSeries> series, ChartWindow window)
        {
            double? minX = null;
            double? maxX = null;
            double? minY = null;
            double? maxY = null;

            foreach (DataSeries s in series)
            {
                for (int i = 0; i < s.Count; i++)
                {
                    double x = s.GetValue(i, 0);
                    double y = s.GetValue(i, 1);

                    if (minX == null || minX.Value > x)
                    {
                        minX = x;
                    }

                    if (maxX == null || maxX.Value < x)
                    {
                        maxX = x;
                    }

                    if (minY == null || minY.Value > y)
                    {
                        minY = y;
                    }

                    if (maxY == null || maxY.Value < y)
                    {
                        maxY = y;
                    }
                }
            }

            if (minX != null)
            {
                this.minX = minX.Value;
            }

            if (maxX != null)
            {
                this.maxX = maxX.Value;
            }

            if (minY != null)
            {
                this.minY = minY.Value;
            }

            if (maxY != null)
            {
                this.maxY = maxY.Value;
            }

            // The Y bounds are passed by reference, so the window's GetMinMaxPrice can replace
            // them.
            window.GetMinMaxPrice(ref this.minY, ref this.maxY);

            Window = window;
        }

        /// <summary>
        /// Inverse of TimeToPixel. With a left edge of 0, a width of 200, minX 1000 and maxX 3000,
        /// pixel 50 gives 50 × 2000 / 200 + 1000 = 1500.
        /// </summary>
        public decimal ScreenXToTimePoint(double x)
        {
            Rectangle plotBounds = Window.ClientRectangle;

            return (decimal)((x - plotBounds.X) * (maxX - minX) / plotBounds.Width + minX);
        }

        /// <summary>
        /// Turns a screen y into a data value: the top edge yields maxY and the bottom edge minY.
        /// </summary>
        public double PriceToPixel(double y)
        {
            Rectangle plotBounds = Window.ClientRectangle;

            return maxY - (y - plotBounds.Top) * (maxY - minY) / plotBounds.Height;
        }

        /// <summary>
        /// A zero X span maps every time to the left edge rather than dividing by zero. Otherwise
        /// time 1500 in the example above maps back to pixel 50.
        /// </summary>
        public double TimeToPixel(decimal timeX, RenderSettings settings = null)
        {
            Rectangle plotBounds = Window.ClientRectangle;

            if (maxX - minX == 0)
            {
                return plotBounds.X;
            }
            else
            {
                return ((double)timeX - minX) * plotBounds.Width / (maxX - minX) + plotBounds.X;
            }
        }

        /// <summary>
        /// Places maxY on the top edge and minY on the bottom; a flat Y range maps to the top edge.
        /// </summary>
        public double PriceToValue(double priceY)
        {
            Rectangle plotBounds = Window.ClientRectangle;

            if (maxY - minY == 0)
            {
                return plotBounds.Top;
            }
            else
            {
                return (maxY - priceY) * plotBounds.Height / (maxY - minY) + plotBounds.Top;
            }
        }

        public double PriceToPercent(double priceY, int bottom, int top)
        {
            return PriceToValue(priceY);
        }

        public double TimeToBar(decimal timeX)
        {
            return 0;
        }

        public double BarIndexToPixel(int barIndex)
        {
            throw new Exception("Need to implement");
        }

        #region Fields

        /// <summary>
        /// Window whose client rectangle serves as the plot area for every conversion.
        /// </summary>
        public ChartWindow Window { get; set; }

        #endregion
    }
}
