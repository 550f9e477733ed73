/*
 * Draws a line series as a stroked polyline over a vertical gradient that fills down to the bottom
 * of the chart window. ThemeChanged builds the pen, the two gradient colors and an initial
 * GradientBrush from the theme's price color. Each Draw replaces that brush with one spanning from
 * the data's highest point to the window bottom, reusing the old brush's colors. BiColorLineSeries
 * derives from this type and reuses GradientBrush and the two colors.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Charting {
    public partial class GradientAreaSeries : VisibleLineSeriesRenderer {
        #region templates
        //************************************************
        public GradientAreaSeries() {
            // ThemeChanged must run before any Draw, because GradientFillAndDrawLines reads the
            // colors of the existing GradientBrush.
            this.ThemeChanged();
            this.LineIndex = 1;
        }
        public GradientAreaSeries(int line) : this() {
            this.LineIndex = line;
        }
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            if (!Visible)
                return;
            Charting.DataSeries s = this.LineSeriesData;
            if (s == null || s.Count == 0 || window.XScale == 0 || window.YScale == 0)
                return;
            gr.SetClip(window.ClientRectangle);
            System.Drawing.Pen p = new System.Drawing.Pen(s.GetColor(base.LineIndex), 2);
            PointF[] points = this.GetPoints(window);
            // A single point is drawn as a zero-length line; an empty point array draws nothing.
            if (points.Length == 1) {
                gr.DrawLine(p, points[0], points[0]);
            } else if (points.Length > 1) {
                SmoothingMode mode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.HighQuality;
                this.GradientFillAndDrawLines(gr, window, points.ToList(), p);
                gr.SmoothingMode = mode;
            }
            p.Dispose();
            gr.ResetClip();
        }
        void GradientFillAndDrawLines(Graphics gr, ChartWindow window, List<PointF> points, System.Drawing.Pen pen) {
            int bottomY = window.ClientRectangle.Bottom;
            // Two points on the window bottom, under the last and first data points, close the
            // polygon. Example: (10,50),(20,30),(30,40) with bottom 200 adds (30,200) and
            // (10,200).
            points.Add(new PointF(points[points.Count - 1].X, bottomY));
            points.Add(new PointF(points[0].X, bottomY));
            // The smallest Y is the highest point on screen, 30 in the example, so the gradient
            // runs from the top of the data to the window bottom.
            float minY = points.Min(x => x.Y);
            int centerX = window.ClientRectangle.Left + window.ClientRectangle.Width / 2;
            var oldBrush = GradientBrush;
            // The new brush takes its two colors from the old one, which is disposed only
            // afterwards. This order matters because LinearColors is read from the brush being
            // replaced.
            GradientBrush = new LinearGradientBrush(new PointF(centerX, minY), new PointF(centerX, bottomY), oldBrush.LinearColors[0], oldBrush.LinearColors[1]);
            oldBrush.Dispose();
            if (GradientBrush != null) {
                gr.FillPolygon(GradientBrush, points.ToArray());
            }
            // The two closing points are removed again so the outline is stroked along the data
            // only; the list passed in is modified in place.
            points.RemoveAt(points.Count - 1);
            points.RemoveAt(points.Count - 1);
            if (points.Count == 1) {
                gr.DrawLine(pen, points[0], points[0]);
            } else {
                gr.DrawLines(pen, points.ToArray());
            }
        }

        public override void ThemeChanged() {
            base.ThemeChanged();
            if (this.LinePen != null)
                this.LinePen.Dispose();
            this.LinePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor, 2);
            // The start color uses alpha 127 and the end color alpha 25 of the same theme color,
            // so the fill fades toward the window bottom.
            this.GradientStartColor = Color.FromArgb(127, ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor);
            this.GradientEndColor = Color.FromArgb(25, ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor);
            if (this.GradientBrush != null)
                this.GradientBrush.Dispose();
            // The endpoints of this brush are not used for drawing: every fill replaces it with a
            // brush spanning the data and keeps only its two colors.
            this.GradientBrush = new LinearGradientBrush(new Point(), new Point(1, 1), this.GradientStartColor, this.GradientEndColor);
        }
        #endregion

        #region Fields

        public LinearGradientBrush GradientBrush { get; set; }
        public Color GradientEndColor { get; set; }
        public Color GradientStartColor { get; set; }
        public Pen LinePen { get; set; }

        #endregion
    }
}
