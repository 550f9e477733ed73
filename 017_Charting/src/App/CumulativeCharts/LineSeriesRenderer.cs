/*
 * Draws a chart series as a polyline, or as a step line when StepMode is set, with a pen built
 * from ColorStyleWidth. GetPoints maps each value through GetPoint and drops points far outside
 * the window, and Draw strokes what remains. Draw runs under a lock that Dispose also takes, so
 * the pen isn't disposed while a draw is using it. Draw strokes with the private pen from
 * ColorStyleWidth, not with the public Pen property.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Charting;
using com.TalnoNor.Trading.util;
using ConversionOptions = global::Charting.RenderSettings;

namespace App.CumulativeCharts
{
    public partial class LineSeriesRenderer : global::Charting.LineSeriesRenderer
    {
        /// <summary>
        /// Lock shared by Draw and Dispose.
        /// </summary>
        private object _drawMutex; // Critical Secction

        private ChartStyles.LineStyle _colorStyleWidth;

        private Pen _pen;

        #region Properties

        /// <summary>
        /// Colors line serie
        /// </summary>
        public virtual ChartStyles.LineStyle ColorStyleWidth
        {
            get { return _colorStyleWidth; }
            // Each set disposes the previous pen and builds a new one from the style's color,
            // width and dash style.
            set
            {
                _colorStyleWidth = value;
                if (_pen != null)
                    _pen.Dispose();
                _pen = new Pen(_colorStyleWidth.lineColor, (float) _colorStyleWidth.width);
                Utils.ApplyLineStyle(_pen, _colorStyleWidth.dashStyle);
            }
        }

        #endregion

        public LineSeriesRenderer(ChartSeries serie)
        {
            Series = serie;
            ColorStyleWidth = new ChartStyles.LineStyle(Color.Pink, 0, 1);
            _drawMutex = new object();
        }

        #region Overload and public methods

        /// <summary>
        /// Find minimum and maximum value for serie
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            // When there is no data, both outputs are zero and the result is false; otherwise the
            // base class finds the range.
            min = max = 0;
            global::Charting.DataSeries sr = LineSeriesData;

            if (sr == null || sr.Count == 0)
                return false;

            return base.FindMinMax(out min, out max, window);
        }

        /// <summary>
        /// Drawing serie
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (Visible)
            {
                lock (_drawMutex)
                {
                    // Nothing is drawn without LineSeriesData, even though the points themselves
                    // come from Series.
                    if (LineSeriesData == null)
                        return;

                    PointF[] points = GetPoints(window);

                    if (points == null || points.Length == 0)
                        return;

                    gr.SetClip(window.ClientRectangle);

                    // The smoothing mode and the clip are restored in the finally block; any
                    // exception from DrawLines is swallowed by the empty catch.
                    SmoothingMode prev = gr.SmoothingMode;

                    gr.SmoothingMode = SmoothingMode.HighQuality;
                    try
                    {
                        // In StepMode the points are joined by horizontal then vertical segments
                        // instead of straight segments.
                        if (StepMode)
                        {
                            // n points become 2n - 1: (0,10), (5,20), (9,15) give (0,10), (5,10),
                            // (5,20), (9,20), (9,15).
                            PointF[] steps = new PointF[points.Length * 2 - 1];
                            for (int i = 0; i < points.Length; i++)
                            {
                                steps[2 * i] = points[i];
                                if (i + 1 < points.Length)
                                    steps[2 * i + 1] = new PointF(points[i + 1].X, points[i].Y);
                            }
                            gr.DrawLines(_pen, steps);
                        }
                        else
                        {
                            gr.DrawLines(_pen, points);
                        }
                    }
                    catch { }
                    finally
                    {
                        gr.SmoothingMode = prev;
                        gr.ResetClip();
                    }
                }
            }
        }

        #endregion

        #region Privates

        /// <summary>
        /// Convert points to Graph coords
        /// </summary>
        protected override PointF[] GetPoints(ChartWindow window)
        {
            // Without a series the result is empty, and Draw then draws nothing.
            if (Series == null)
                return new PointF[0];

            Rectangle r = window.ClientRectangle;

            // Points within 10000 px of each side of the window are kept, so segments entering the
            // visible area from just outside still get drawn; points beyond that margin are
            // dropped.
            int offset = 10000;

            RectangleF ext = new Rectangle(
                r.X - offset,
                r.Y - offset,
                r.Width + 2 * offset,
                r.Height + 2 * offset);

            List<PointF> result = new List<PointF>();

            for (int index = 0; index < Series.Count; index++)
            {
                PointF p = GetPoint(index, window);

                if (ext.Contains(p))
                    result.Add(p);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Convert point to Graph coords
        /// </summary>
        protected override PointF GetPoint(int index, ChartWindow window)
        {
            // Column 0 is the time and column 1 the value.
            double x = Series.GetValue(index, 0);
            double y = Series.GetValue(index, 1);

            double resX = window.Scale.TimeToPixel((decimal) x, (ConversionOptions) null);
            double resY = window.Scale.PriceToValue(y);

            return new PointF((float)resX, (float)resY);

        }

        #endregion

        public override void Dispose()
        {
            // Disposing under the draw lock waits for a running Draw to finish before the pen
            // goes; the pen is nulled so a second Dispose skips it.
            lock (_drawMutex)
            {
                if (_pen != null)
                {
                    _pen.Dispose();
                    _pen = null;
                }
                base.Dispose();
            }
        }

        #region Fields

        public Pen Pen { get; set; }
        public bool ShowLabel { get; set; }
        /// <summary>
        /// Turns on step drawing in Draw.
        /// </summary>
        public bool StepMode { get; set; }

        #endregion
    }
}
