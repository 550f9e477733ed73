/*
 * Draws each series point as a vertical bar from the zero line to the point's value, centred on
 * its time position. Bar widths come from the window width and the point count.
 */
using System;
using System.Drawing;
using Charting;
using ConversionOptions = global::Charting.RenderSettings;

namespace App.CumulativeCharts
{
    public class HistogramRenderer : ChartIndicatorBase
    {
        #region Variables

        private SolidBrush _brush;

        /// <summary>
        /// Write-only; each set disposes the previous brush and makes a new one.
        /// </summary>
        public Color BarColor
        {
            set
            {
                if (_brush != null)
                {
                    _brush.Dispose();
                }
                _brush = new SolidBrush(value);
            }
        }

        #endregion

        #region Constructor

        public HistogramRenderer()
        {
            BarColor = Color.Red;
        }

        #endregion

        #region Drawing

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {

            if (!Visible)
                return;

            PointF[] points = GetPoints(window);

            if (points == null || points.Length == 0)
            {
                return;
            }

            Rectangle cRect = window.ClientRectangle;
            gr.SetClip(cRect);


            // Example: 500 px and 10 points give 48 px bars with a 24 px half width. Widths are
            // capped at 100, and with 300 points the width of -1 and the half width of 0 are each
            // raised to 1.
            int cndlWidth = cRect.Width / points.Length - 2;
            cndlWidth = cndlWidth > 100 ? 100 : cndlWidth;

            int cndlWidthDiv2 = cndlWidth / 2;

            int zero = (int)window.Scale.PriceToValue(0);

            if (cndlWidth <= 0) { cndlWidth = 1; }
            if (cndlWidthDiv2 <= 0) { cndlWidthDiv2 = 1; }

            foreach (PointF point in points)
            {
                int candleX = (int)point.X;
                int barTop = (int)point.Y;
                // Each bar spans from the zero line to the point. With zero at 200, a point at Y
                // 150 gives top 150 and height 50, and a point at Y 260 gives top 200 and height
                // 60.
                int height = Math.Abs(zero - barTop);

                if (barTop > zero)
                {
                    barTop = zero;
                }

                gr.FillRectangle(_brush, candleX - cndlWidthDiv2, barTop, cndlWidth, height);
            }
            gr.ResetClip();
        }

        protected override PointF GetPoint(int index, ChartWindow window)
        {
            // Column 0 holds the time and column 1 the value, each mapped to pixels through the
            // window's scale.
            double x = Series.GetValue(index, 0);
            double y = Series.GetValue(index, 1);

            double resX = window.Scale.TimeToPixel((decimal) x, (ConversionOptions) null);
            double resY = window.Scale.PriceToValue(y);

            return new PointF((float)resX, (float)resY);
        }

        #endregion

    }
}
