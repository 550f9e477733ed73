/*
 * Draws a series line against its zero level and fills each stretch between the line and zero with
 * a gradient that is strongest at the point farthest from zero. Draw converts zero to a screen Y
 * clamped to the content area and cuts the polyline wherever it crosses that level. It closes each
 * piece back to the baseline and passes it to FillArea, then draws the full line and a red
 * baseline over the fills. FillArea builds a new gradient for each piece from the start and end
 * colors set up by AreaIndicator.ThemeChanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Charting
{
    public class BicolorLineIndicator : AreaIndicator
    {
        public BicolorLineIndicator()
        {
            Docking = DockStyle.Fill;
            ThemeChanged();
            _line = 1;
        }

        public BicolorLineIndicator(int line) : this()
        {
            _line = line;
        }

        #region Outline

        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            // Returns the base range and the base result unchanged.
            if (!base.FindMinMax(out min, out max, window))
            {
                return false;
            }

            return true;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible) return;

            var source = _forecastData;
            if (source == null || source.Count == 0 || window.ScaleX == 0 || window.ScaleY == 0) return;

            var rect = window.ContentRectangle;
            gr.SetClip(rect);

            var pen = new Pen(source.GetColor(ColorIndex), 2);

            var points = GetPoints(window);
            if (points.Length == 0)
            {
                pen.Dispose();
                gr.ResetClip();
                return;
            }

            // If zero lies off screen, the baseline is pinned to the nearest content edge, so a
            // series entirely above zero fills down to the bottom edge.
            int screenY0 = (int)window.Scale.ValueToY(0);
            if (screenY0 > rect.Bottom) screenY0 = rect.Bottom;
            if (screenY0 < rect.Top) screenY0 = rect.Top;

            if (points.Length == 1)
            {
                gr.DrawLine(pen, points[0], points[0]);
            }
            else
            {
                var pointsGroups = new List<List<PointF>>();

                int i = 0;
                var currentGroup = new List<PointF>();
                // Each group starts on the baseline below its first point, so its polygon closes
                // along the zero line.
                currentGroup.Add(new PointF(points[0].X, screenY0));
                for (; i < points.Length - 1; i++)
                {
                    currentGroup.Add(points[i]);
                    // Only strict crossings split a group; a point lying exactly on the baseline
                    // does not start a new one.
                    if ((points[i].Y < screenY0 && points[i + 1].Y > screenY0) || (points[i].Y > screenY0 && points[i + 1].Y < screenY0))
                    {
                        // The crossing X comes from linear interpolation. For (0,100) to (10,140)
                        // with the baseline at 120, X = (120-100)*(10-0)/(140-100)+0 = 5. The
                        // crossing point ends one group and starts the next.
                        var p = new PointF((screenY0 - points[i].Y) * (points[i + 1].X - points[i].X) / (points[i + 1].Y - points[i].Y) + points[i].X, screenY0);
                        currentGroup.Add(p);
                        pointsGroups.Add(currentGroup);
                        currentGroup = new List<PointF>();
                        currentGroup.Add(p);
                    }
                }
                pointsGroups.Add(currentGroup);
                // The last group receives the final point and a closing point on the baseline
                // beneath it.
                pointsGroups[pointsGroups.Count - 1].Add(points[points.Length - 1]);
                pointsGroups[pointsGroups.Count - 1].Add(new PointF(points[points.Length - 1].X, screenY0));

                foreach (var pointsGroup in pointsGroups)
                {
                    FillArea(gr, window, pointsGroup, pen, screenY0);
                }
            }
            if (points.Length == 1)
            {
                gr.DrawLine(pen, points[0], points[0]);
            }
            else
            {
                var mode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.HighQuality;
                gr.DrawLines(pen, points);
                gr.SmoothingMode = mode;
            }

            // A red zero line is drawn across the element's own Rectangle, after the fill and the
            // series line.
            gr.DrawLine(Pens.Red, Rectangle.Left, screenY0, Rectangle.Right, screenY0);
            pen.Dispose();
            gr.ResetClip();
        }

        private void FillArea(Graphics gr, ChartWindow2 window, List<PointF> points, Pen pen, int screenY)
        {
            // Screen Y grows downward, so "lowest" is the point with the largest Y and "highest"
            // is the point with the smallest Y.
            PointF lowest = points[0];
            PointF highest = points[0];
            for (int k = 1; k < points.Count; k++)
            {
                if (lowest.Y < points[k].Y)
                {
                    lowest = points[k];
                }
                if (highest.Y > points[k].Y)
                {
                    highest = points[k];
                }
            }

            // A group below the baseline has a point with Y greater than screenY, and its gradient
            // runs from that point up to the baseline. Otherwise, a group above the baseline fades
            // from its top point down to zero. A group lying flat on the baseline is not filled.
            if (lowest.Y > screenY)
            {
                if (_gradientBrush != null) _gradientBrush.Dispose();
                _gradientBrush = new LinearGradientBrush(lowest, new PointF(lowest.X, screenY), _startColor, _endColor);
                if (_gradientBrush != null)
                {
                    gr.FillPolygon(_gradientBrush, points.ToArray());
                    return;
                }
            }
            else if (highest.Y < screenY)
            {
                if (_gradientBrush != null) _gradientBrush.Dispose();
                _gradientBrush = new LinearGradientBrush(highest, new PointF(highest.X, screenY), _startColor, _endColor);
                if (_gradientBrush != null)
                {
                    gr.FillPolygon(_gradientBrush, points.ToArray());
                }
            }
        }

        #endregion // Outline
    }
}
