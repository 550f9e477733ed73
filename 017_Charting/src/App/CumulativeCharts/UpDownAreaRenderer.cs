/*
 * Fills the area between a series line and the zero row in two colors: the theme's up color where
 * points lie above that row and its down color where they lie below. It outlines both areas, then
 * draws the zero line and an up/down colored stroke at the window's left edge. Draw splits the
 * points into a gain polygon and a loss polygon, adding the interpolated zero crossing to both
 * wherever the line changes side, and closes each polygon along the zero row. The brushes are null
 * until ThemeChanged builds them, and any exception during Draw is logged instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.util;
using ConversionOptions = global::Charting.RenderSettings;

namespace App.CumulativeCharts
{
    public class UpDownAreaRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// Semi-transparent fills for the gain and loss areas, rebuilt in ThemeChanged.
        /// </summary>
        private Brush _pgbrush;

        private Brush _plbrush;

        #region Paint P&L

        /// <summary>
        /// Drawing gain and loss areas
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            try
            {
                if (!Visible)
                    return;

                PointF[] points = GetPoints(window);

                if (points == null || points.Length == 0)
                    return;

                List<Point> pgain = new List<Point>();
                List<Point> plost = new List<Point>();

                int zero = (int)window.Scale.PriceToValue(0);

                // The side of the zero row the previous point was on; it is null before the first
                // point, so the first point never adds a crossing.
                bool? above = null;

                for (int i = 0; i < points.Length; i++)
                {
                    // A smaller Y than the zero row puts the point above the zero line on screen,
                    // so it joins the gain polygon.
                    if (points[i].Y < zero)
                    {
                        if(above.HasValue && above.Value == false)
                        {
                            // Linear interpolation of where the segment meets the zero row,
                            // rounded by adding 0.5: from (0,120) to (10,80) with zero at 100,
                            // (100-80)/(80-120)*10 + 10 = 5. The two Y values lie on opposite
                            // sides of the row, so the divisor is never zero.
                            double cr = (zero - points[i].Y) / (points[i].Y - points[i - 1].Y) * (points[i].X - points[i - 1].X) + points[i].X;
                            plost.Add(new Point((int)(cr + 0.5), zero));
                            pgain.Add(new Point((int)(cr + 0.5), zero));
                        }

                        PointF p = points[i];
                        pgain.Add(new Point((int)p.X, (int)p.Y));

                        above = true;
                    }

                    // Points exactly on the zero row count as below, so they join the loss
                    // polygon.
                    if (points[i].Y >= zero)
                    {
                        if (above.HasValue && above.Value == true)
                        {
                            double cr = (zero - points[i].Y) / (points[i].Y - points[i - 1].Y) * (points[i].X - points[i - 1].X) + points[i].X;
                            plost.Add(new Point((int)(cr + 0.5), zero));
                            pgain.Add(new Point((int)(cr + 0.5), zero));
                        }

                        PointF p = points[i];
                        plost.Add(new Point((int)p.X, (int)p.Y));

                        above = false;
                    }
                }

                // The closing points drop from the last point and from the first point straight to
                // the zero row. Runs on the same side are joined through their crossing points on
                // the zero row, so the stretches between them add no area.
                if (pgain.Count > 0)
                {
                    pgain.Add(new Point(pgain[pgain.Count - 1].X, zero));
                    pgain.Add(new Point(pgain[0].X, zero));

                    gr.FillPolygon(_pgbrush, pgain.ToArray());
                    gr.DrawLines(new Pen(ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor), pgain.ToArray());
                }
                if (plost.Count > 0)
                {
                    plost.Add(new Point(plost[plost.Count - 1].X, zero));
                    plost.Add(new Point(plost[0].X, zero));

                    gr.FillPolygon(_plbrush, plost.ToArray());
                    gr.DrawLines(new Pen(ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor), plost.ToArray());
                }

                Rectangle cRect = window.ClientRectangle;

                int xOffset = 0;
                int XLeft = cRect.X + xOffset;
                int XRight = cRect.X + xOffset + cRect.Width;

                // The zero line spans the full client width.
                gr.DrawLine(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor),
                    new Point(XLeft, zero),
                    new Point(XRight, zero));

                int YTop = cRect.Y;

                // At the left edge, the part above the zero row is drawn in the up color and the
                // part below it in the down color.
                gr.DrawLine(new Pen(ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor), new Point(XLeft, YTop), new Point(XLeft, zero));

                YTop = cRect.Y;

                gr.DrawLine(new Pen(ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor), new Point(XLeft, zero), new Point(XLeft, cRect.Y + cRect.Height));
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        protected override PointF GetPoint(int index, ChartWindow window)
        {
            double x = Series.GetValue(index, 0);
            double y = Series.GetValue(index, 1);

            double resX = window.Scale.TimeToPixel((decimal) x, (ConversionOptions) null);
            double resY = window.Scale.PriceToValue(y);
            
            return new PointF((float)resX, (float)resY);
        }

        #endregion

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Both fills use alpha 180 over the theme's up and down colors, and the old brushes
            // are disposed before they are replaced.
            Color b = Color.FromArgb(180, ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor.R,
                      ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor.G,
                      ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor.B);
            if (_pgbrush != null) _pgbrush.Dispose();
            _pgbrush = new SolidBrush(b);

             b = Color.FromArgb(180, ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor.R,
                      ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor.G,
                      ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor.B);

            if (_plbrush != null) _plbrush.Dispose();
            _plbrush = new SolidBrush(b);
        }
    }
}
