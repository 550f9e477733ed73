/*
 * Draws a series as a line with a vertically graded fill beneath it, reaching down to the bottom
 * of the content area. ThemeChanged derives two translucent shades of the theme's price color and
 * stores them in a placeholder gradient brush. Each DrawArea call copies that brush's colors into
 * a new brush with on-screen geometry and disposes the previous one. Draw clips to the content
 * rectangle, gets screen points from GetPoints and hands them to DrawArea together with the
 * outline pen.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using AppCore;

namespace Charting
{
    public partial class AreaIndicator : SeriesIndicatorBase
    {
        public AreaIndicator()
        {
            ThemeChanged();
            _line = 1;
        }

        public AreaIndicator(int line) : this()
        {
            _line = line;
        }

        #region Outline

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible) return;

            var source = _forecastData;
            if (source == null || source.Count == 0 || window.ScaleX == 0 || window.ScaleY == 0) return;

            gr.SetClip(window.ContentRectangle);

            // A new pen is made on each draw in the series color for ColorIndex and is disposed at
            // the end of Draw.
            var pen = new Pen(source.GetColor(ColorIndex), 2);

            var points = GetPoints(window);

            if (points.Length == 1)
            {
                // A single point is drawn as a zero-length line so that it still shows as a dot.
                gr.DrawLine(pen, points[0], points[0]);
            }
            else
            {
                var mode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.HighQuality;
                DrawArea(gr, window, points.ToList(), pen);
                gr.SmoothingMode = mode;
            }

            pen.Dispose();
            gr.ResetClip();
        }


        private void DrawArea(Graphics gr, ChartWindow2 window, List<PointF> points, Pen pen)
        {
            int screenY0 = window.ContentRectangle.Bottom;
            // Two points on the bottom edge, under the last X and then the first X, close the
            // curve into a polygon. They are removed again after filling, so the outline traces
            // only the data.
            points.Add(new PointF(points[points.Count - 1].X, screenY0));
            points.Add(new PointF(points[0].X, screenY0));
            float minY = points.Min(x => x.Y);

            int middleX = window.ContentRectangle.Left + window.ContentRectangle.Width / 2;
            var oldBrush = _gradientBrush;
            // The gradient runs vertically from the topmost point (smallest Y) to the bottom edge,
            // so the stronger start color sits at the peak of the visible data.
            _gradientBrush = new LinearGradientBrush(
                new PointF(middleX, minY),
                new PointF(middleX, screenY0),
                oldBrush.LinearColors[0],
                oldBrush.LinearColors[1]);
            oldBrush.Dispose();

            if (_gradientBrush != null)
            {
                gr.FillPolygon(_gradientBrush, points.ToArray());
            }
            points.RemoveAt(points.Count - 1);
            points.RemoveAt(points.Count - 1);
            if (points.Count == 1)
            {
                gr.DrawLine(pen, points[0], points[0]);
                return;
            }
            gr.DrawLines(pen, points.ToArray());
        }

        #endregion // Outline

        #region ITheme

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            _pen?.Dispose();
            _pen = new Pen(ThemeProvider.ThemeManager().ApplicationColors.Chart_SolidPriceColor, 2);
            _startColor = Color.FromArgb(127, ThemeProvider.ThemeManager().ApplicationColors.Chart_SolidPriceColor);
            _endColor = Color.FromArgb(25, ThemeProvider.ThemeManager().ApplicationColors.Chart_SolidPriceColor);
            _gradientBrush?.Dispose();
            // The endpoints are a placeholder and only the colors matter. DrawArea reads
            // LinearColors from this brush and rebuilds it, with alpha 127 at the start and 25 at
            // the end.
            _gradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), _startColor, _endColor);
        }

        #endregion // ITheme
    }
}
