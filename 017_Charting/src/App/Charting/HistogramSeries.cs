/*
 * Draws one vertical bar per data point, from the zero level to the point's Y, clipped to the
 * window's content area and filled with the brush set through FillColor (red by default).
 */
using Charting;
using System;
using System.Drawing;

namespace App.Charting
{
    public partial class HistogramSeries : ChartElement
    {
        public Color FillColor
        {
            // Write-only; the previous brush is disposed before the new one replaces it.
            set
            {
                if (fillBrush != null)
                    fillBrush.Dispose();

                fillBrush = new SolidBrush(value);
            }
        }

        public HistogramSeries()
        {
            FillColor = Color.Red;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;

            var points = GetPoints(window);
            if (points == null || points.Length == 0)
                return;

            var rc = window.ContentRectangle;
            gr.SetClip(rc);


            // The content width is split evenly between points with a 2-pixel gap, capped at 100.
            // For example, 600 pixels and 10 points give bars 58 wide with a half width of 29.
            // Both values are raised to at least 1 when the series is too dense.
            var width = rc.Width/points.Length - 2;
            width = width > 100 ? 100 : width;

            var halfWidth = width/2;

            var baseValue = (int) window.Scale.PriceToY(0);

            if (width <= 0)
                width = 1;
            if (halfWidth <= 0)
                halfWidth = 1;

            foreach (var p in points)
            {
                var x = (int) p.X;
                var y = (int) p.Y;

                var h = Math.Abs(baseValue - y);
                // For points below zero the rectangle starts at the baseline; the height is the
                // distance to the baseline either way.
                if (y > baseValue)
                    y = baseValue;

                gr.FillRectangle(fillBrush, x - halfWidth, y, width, h);
            }

            gr.ResetClip();
        }


        protected override PointF GetPoint(int index, ChartWindow2 window)
        {
            var dt = SeriesData.GetValue(index, 0);
            var d = SeriesData.GetValue(index, 1);

            var fl = (double) window.Scale.ValueToX((decimal) dt, (FormatOptions) null);
            var g = (double) window.Scale.PriceToY(d);

            return new PointF((float) fl, (float) g);
        }
    }
}
