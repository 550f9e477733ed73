/*
 * Draws a filled line series whose area is split at the screen row of value zero, so each stretch
 * above or below that row gets its own fill. Draw maps the series to pixels and cuts the polyline
 * wherever it crosses the zero row. It hands each piece to GradientFillAndDrawLines for a gradient
 * fill, then strokes the whole line and a red zero line on top. Gradient colors and the brush come
 * from the GradientAreaSeries base, which rebuilds them when the theme changes.
 */
using Point = System.Drawing.Point;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Linq;

namespace Charting {
    public class BiColorLineSeries : GradientAreaSeries {
        #region templates
        //************************************************
        public BiColorLineSeries() {
            Docking = System.Windows.Forms.DockStyle.Fill;
            // The base constructor has already run ThemeChanged; running it again builds a new pen
            // and brush and disposes the ones it replaces.
            this.ThemeChanged();
            this.LineIndex = 1;
        }
        public BiColorLineSeries(int line) : this() {
            this.LineIndex = line;
        }
        public override bool FindMinMax(out double min, out double max, ChartWindow window) {
            if (!base.FindMinMax(out min, out max, window))
                return false;
            return true;
        }
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            if (!Visible)
                return;
            Charting.DataSeries s = this.LineSeriesData;
            if (s == null || s.Count == 0 || window.XScale == 0 || window.YScale == 0)
                return;
            Rectangle rect = window.ClientRectangle;
            gr.SetClip(rect);
            System.Drawing.Pen p = new System.Drawing.Pen(s.GetColor(base.LineIndex), 2);
            PointF[] points = this.GetPoints(window);
            if (points.Length == 0)
                return;
            // Screen row of value zero, clamped into the client rectangle so every fill closes
            // inside the visible area.
            int y = (int)window.Converter.PriceToValue(0);
            if (y > rect.Bottom) y = rect.Bottom;
            if (y < rect.Top) y = rect.Top;
            if (points.Length == 1) {
                gr.DrawLine(p, points[0], points[0]);
            }
            else {
                // Each list becomes one closed polygon that starts and ends on the zero row. Every
                // crossing ends one list and starts the next with the same crossing point.
                var splitPointsSets = new List<List<PointF>>();
                var pointIndex = 0;
                var points2 = new List<PointF>();
                // Opening point on the zero row under the first data point, so the first polygon
                // drops to the baseline.
                points2.Add(new PointF(points[0].X, y));
                while (pointIndex < points.Length - 1) {
                    points2.Add(points[pointIndex]);
                    // Only strict crossings split; a point lying exactly on the zero row stays
                    // inside the current piece.
                    if ((points[pointIndex].Y < y && points[pointIndex + 1].Y > y)
                            || (points[pointIndex].Y > y && points[pointIndex + 1].Y < y)) {
                        // Linear interpolation of the crossing X. Example: from (0,10) to (10,30)
                        // with zero row 20 gives (20-10)*(10-0)/(30-10)+0 = 5, so the cut point is
                        // (5,20).
                        var newPoint = new PointF((float)(y - points[pointIndex].Y) * (points[pointIndex + 1].X - points[pointIndex].X) / (float)(points[pointIndex + 1].Y - points[pointIndex].Y) + points[pointIndex].X, y);
                        points2.Add(newPoint);
                        splitPointsSets.Add(points2);
                        points2 = new List<PointF>();
                        points2.Add(newPoint);
                    }
                    pointIndex++;
                }
                splitPointsSets.Add(points2);
                // The loop never adds the last data point, so it is added here, followed by a drop
                // to the zero row that closes the final polygon.
                splitPointsSets[splitPointsSets.Count - 1].Add(points[points.Length - 1]);
                splitPointsSets[splitPointsSets.Count - 1].Add(new PointF(points[points.Length - 1].X, y));
                foreach (var set in splitPointsSets) {
                    this.GradientFillAndDrawLines(gr, window, set, p, y);
                }
            }
            if (points.Length == 1) {
                gr.DrawLine(p, points[0], points[0]);
            } else {
                // The outline is stroked after all fills so the line stays on top of the
                // gradients.
                SmoothingMode mode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.HighQuality;
                gr.DrawLines(p, points);
                gr.SmoothingMode = mode;
            }
            gr.DrawLine(Pens.Red, Rectangle.Left, y, Rectangle.Right, y);
            p.Dispose();
            gr.ResetClip();
        }
        void GradientFillAndDrawLines(Graphics gr, ChartWindow window, List<PointF> points, System.Drawing.Pen pen, int screenY) {
            // topPoint ends with the largest Y (lowest on screen) and bottomPoint with the
            // smallest Y (highest on screen). The first test wins, so a piece that touches the
            // zero row exactly and continues to the other side is filled as a below-zero piece.
            PointF topPoint = points[0];
            PointF bottomPoint = points[0];
            for (int i = 1; i < points.Count; i++) {
                if (topPoint.Y < points[i].Y) topPoint = points[i];
                if (bottomPoint.Y > points[i].Y) bottomPoint = points[i];
            }
            // Piece reaches below the zero row: the gradient runs from its lowest point up to the
            // zero row.
            if (topPoint.Y > screenY) {
                // The shared GradientBrush is replaced for every piece, disposing the previous
                // one.
                GradientBrush?.Dispose();
                GradientBrush = new LinearGradientBrush(topPoint, new PointF(topPoint.X, screenY), GradientStartColor, GradientEndColor);
                if (GradientBrush != null)
                    gr.FillPolygon(GradientBrush, points.ToArray());
            }
            else if (bottomPoint.Y < screenY) {
                // Piece reaches above the zero row: the gradient runs from its highest point down
                // to the zero row. A piece lying wholly on the zero row gets no fill.
                GradientBrush?.Dispose();
                GradientBrush = new LinearGradientBrush(bottomPoint, new PointF(bottomPoint.X, screenY), GradientStartColor, GradientEndColor);
                if (GradientBrush != null)
                    gr.FillPolygon(GradientBrush, points.ToArray());
            }
        }
        #endregion
    }
}
