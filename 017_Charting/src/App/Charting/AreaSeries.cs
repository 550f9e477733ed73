/*
 * Draws a two-colour filled area around the zero level. Points above zero go into one polygon
 * filled with the up brush, and points at or below zero go into a second polygon filled with the
 * down brush. A baseline and a split vertical marker at the left edge are drawn afterwards.
 * GetPoint maps each data row to screen space, with column 0 on the X axis and column 1 on the
 * price axis. ThemeChanged creates both brushes, so it has to run before Draw, and any exception
 * while drawing is passed to Utils.Debug instead of escaping.
 */
using Charting;
using System;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.util;

namespace App.Charting
{
    public partial class AreaSeries : ChartElement
    {
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            try
            {
                if (!Visible)
                    return;

                var points = GetPoints(window);
                if (points == null || points.Length == 0)
                    return;

                var pl = new List<Point>();
                var pl1 = new List<Point>();

                // Screen row of the zero value; Y grows downward, so Y < baseValue marks a point
                // above zero.
                var baseValue = (int) window.Scale.PriceToY(0);
                // Side of the previous point: null before the first point, so no crossing is added
                // for it; true for above, false for at or below.
                bool? prev = null;

                for(var n = 0; n < points.Length; n++)
                {
                    if (points[n].Y < baseValue)
                    {
                        // Moving from below to above, the interpolated zero crossing is added to
                        // both lists so each polygon meets the baseline there. Example: baseValue
                        // 100, previous (0,120), current (10,80) gives 20/-40*10+10 = 5, so
                        // (5,100) is added.
                        if (prev.HasValue && prev == false)
                        {
                            var prevIntersection = (double) (baseValue - points[n].Y)/
                                                   (double) (points[n].Y - points[n - 1].Y)*
                                                   (points[n].X - points[n - 1].X) + points[n].X;

                            pl1.Add(new Point((int) (prevIntersection + 0.5), baseValue));
                            pl.Add(new Point((int) (prevIntersection + 0.5), baseValue));
                        }

                        var p = points[n];

                        pl.Add(new Point((int) p.X, (int) p.Y));
                        prev = true;
                    }

                    // The two tests are exclusive, so every point lands in exactly one of the two
                    // lists.
                    if (points[n].Y >= baseValue)
                    {
                        if (prev.HasValue && prev.Value == true)
                        {
                            var prevIntersection = (double) (baseValue - points[n].Y)/
                                                   (double) (points[n].Y - points[n - 1].Y)*
                                                   (points[n].X - points[n - 1].X) + points[n].X;

                            pl1.Add(new Point((int) (prevIntersection + 0.5), baseValue));
                            pl.Add(new Point((int) (prevIntersection + 0.5), baseValue));
                        }

                        var p = points[n];

                        pl1.Add(new Point((int) p.X, (int) p.Y));
                        prev = false;
                    }
                }

                // The polygon is closed by dropping from the last point to the baseline and back
                // to the first point's X. Because all runs on the same side share one list,
                // separate runs are joined by segments lying on the baseline.
                if (pl.Count > 0)
                {
                    pl.Add(new Point(pl[pl.Count - 1].X, baseValue));
                    pl.Add(new Point(pl[0].X, baseValue));

                    gr.FillPolygon(upBrush, pl.ToArray());
                    gr.DrawLines(AppCore.ThemeProvider.ThemeManager().Colors.TableValueUpForeColorPen, pl.ToArray());
                }
                if (pl1.Count > 0)
                {
                    pl1.Add(new Point(pl1[pl1.Count - 1].X, baseValue));
                    pl1.Add(new Point(pl1[0].X, baseValue));

                    gr.FillPolygon(downBrush, pl1.ToArray());
                    gr.DrawLines(AppCore.ThemeProvider.ThemeManager().Colors.TableValueDownForeColorPen, pl1.ToArray());
                }

                // A baseline spans the full content width, then a vertical line at the left edge
                // is drawn in the up colour above the baseline and the down colour below it.
                var rc = window.ContentRectangle;
                var i = 0;

                var point1 = new Point(rc.X + i, baseValue);
                var point2 = new Point(rc.X + i + rc.Width, baseValue);

                gr.DrawLine(AppCore.ThemeProvider.ThemeManager().Colors.TableForeColorPen, point1, point2);

                point1 = new Point(rc.X + i, rc.Y);
                point2 = new Point(rc.X + i, baseValue);
                gr.DrawLine(AppCore.ThemeProvider.ThemeManager().Colors.TableValueUpForeColorPen, point1, point2);

                point1 = new Point(rc.X + i, baseValue);
                point2 = new Point(rc.X + i, rc.Y + rc.Height);
                gr.DrawLine(AppCore.ThemeProvider.ThemeManager().Colors.TableValueDownForeColorPen, point1, point2);
            }
            catch (Exception ex)
            {
                Utils.Debug(ex);
            }
        }


        protected override PointF GetPoint(int index, ChartWindow2 window)
        {
            var dt = SeriesData.GetValue(index, 0);
            var d = SeriesData.GetValue(index, 1);

            var fl = (double) window.Scale.ValueToX((decimal) dt, (FormatOptions) null);
            var g = (double) window.Scale.PriceToY(d);

            return new PointF((float) fl, (float) g);
        }


        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Both fill brushes are rebuilt from the theme's up and down colours at alpha 180,
            // which makes them partly transparent; the old brushes are disposed first.
            var q = Color.FromArgb(180, AppCore.ThemeProvider.ThemeManager().Colors.TableValueUpForeColor.R, AppCore.ThemeProvider.ThemeManager().Colors.TableValueUpForeColor.G, AppCore.ThemeProvider.ThemeManager().Colors.TableValueUpForeColor.B);
            if (upBrush != null) upBrush.Dispose();
            upBrush = new SolidBrush(q);

            q = Color.FromArgb(180, AppCore.ThemeProvider.ThemeManager().Colors.TableValueDownForeColor.R, AppCore.ThemeProvider.ThemeManager().Colors.TableValueDownForeColor.G, AppCore.ThemeProvider.ThemeManager().Colors.TableValueDownForeColor.B);
            if (downBrush != null) downBrush.Dispose();
            downBrush = new SolidBrush(q);
        }
    }
}
