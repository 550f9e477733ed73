/*
 * Draws a price series as a straight or smoothed polyline clipped to the window's content area.
 * ColorStyleWidth holds the line style and rebuilds the pen on every assignment. GetPoints maps
 * every data row through GetPoint and keeps only the points near the visible area. Draw and
 * Dispose take the same lock, so the series is not disposed while it is being drawn.
 */
using Charting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Localization;
using com.TalnoNor.Trading.util;

namespace App.Charting
{
    public partial class LineSeries : ChartSeriesBase
    {
        public virtual LineStyle ColorStyleWidth
        {
            get { return lineStyle; }
            // Each assignment disposes the old pen and builds a new one from colour, width and
            // dash style, so callers replace the whole LineStyle to change any part of it.
            set
            {
                lineStyle = value;
                if (linePen != null)
                    linePen.Dispose();

                linePen = new Pen(lineStyle.Color, lineStyle.Width);
                Utils.StylePen(linePen, lineStyle.Style);
            }
        }


        public LineSeries(PriceSeries serie)
        {
            SeriesData = serie;
            ColorStyleWidth = new LineStyle(Color.Pink, 0, 1);
            syncRoot = new object();
        }

        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            min = max = 0;
            var v = DataCollection;

            if (v == null || v.Count == 0)
                return false;

            // Missing or empty data reports no range (false, with min and max at 0) without
            // calling the base scan.
            return base.FindMinMax(out min, out max, window);
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;

            lock (syncRoot)
            {
                if (DataCollection == null)
                    return;

                var v = GetPoints(window);
                if (v == null || v.Length == 0)
                    return;

                gr.SetClip(window.ContentRectangle);
                var b = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.HighQuality;

                // Drawing errors are swallowed; the finally block restores the caller's smoothing
                // mode and clip either way.
                try
                {
                    // A cardinal spline with tension 0.15 is used when smoothing is on.
                    if (smooth == true)
                        gr.DrawCurve(linePen, v, 0.15f);
                    else
                        gr.DrawLines(linePen, v);
                }
                catch
                {
                }
                finally
                {
                    gr.SmoothingMode = b;
                    gr.ResetClip();
                }
            }
        }


        protected override PointF[] GetPoints(ChartWindow2 window)
        {
            if (SeriesData == null)
                return new PointF[] { };

            var r = window.ContentRectangle;
            // Points more than 10000 pixels beyond any edge of the content area are dropped;
            // points inside that margin are kept even when off screen.
            var i = 10000;

            var rf = new RectangleF(r.X - i, r.Y - i, r.Width + 2*i, r.Height + 2*i);

            var p = new List<PointF>();

            for (var n = 0; n < SeriesData.Count; n++)
            {
                var pr = GetPoint(n, window);
                if (rf.Contains(pr))
                    p.Add(pr);
            }

            return p.ToArray();
        }

        protected override PointF GetPoint(int index, ChartWindow2 window)
        {
            var dt = SeriesData.GetValue(index, 0);
            var d = SeriesData.GetValue(index, 1);

            var fl = (double) window.Scale.ValueToX((decimal) dt, (FormatOptions) null);
            var g = (double) window.Scale.PriceToY(d);

            return new PointF((float) fl, (float) g);
        }

        public override void Dispose()
        {
            lock (syncRoot)
            {
                base.Dispose();
            }
        }
    }
}
