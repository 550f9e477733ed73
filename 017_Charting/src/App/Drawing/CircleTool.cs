/*
 * Draws an ellipse whose first axis runs between the pixel points fqo[0] and fqo[1], with the
 * other semi-axis set by how far fqo[2] (or fqo[3]) lies from their midpoint.
 * CalculateEllipsePoints turns those points into sampled outline points and two handle positions.
 * Each value passes through ww.fie and, for series scale types ckx and gre, through the series'
 * LogScale or InverseLogScale. UpdateAdditionalPoints writes the results into a clone of fqr's
 * points and assigns it to fqr.gcq. Draw falls back to a straight line when the third point sits
 * on the axis, and otherwise strokes screenPolyline plus a preview while a handle is selected. The
 * fields ast and asu carry state from ProcessMoveStart into later point updates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using com.TalnoNor.Trading.util;
using ChartTools;
using Charting;
using ConversionOptions = global::Charting.RenderSettings;

namespace App.Drawing
{
    using Charting = global::Charting;

    public partial class CircleTool : Charting.PolylineTool
    {
        /// <summary>
        /// Only forwards the tool to PolylineTool, so ast starts false and asu starts at 0.
        /// </summary>
        public CircleTool(DrawingTool tool)
            : base(tool)
        { }

        /// <summary>
        /// Picks a line or an ellipse by how far fqo[2] lies from the segment fqo[0]–fqo[1].
        /// base.Draw runs afterwards in both cases, so its output is painted after the shape.
        /// </summary>
        public override void Draw(Graphics gr, Charting.ChartWindow ww, Charting.DrawParams param)
        {
            // Under one pixel the minor axis is effectively zero, so the shape collapses to its
            // axis. For example, fqo[2] at (200,200) on the segment (100,200)–(300,200) is at
            // distance 0, and only the line is drawn.
            if (DistanceMath.DistanceToSegment( fqo[0], fqo[1], fqo[2][0], fqo[2][1])<1d)
            {
                gr.DrawLine(fqr.BorderPen, fqo[0][0], fqo[0][1], fqo[1][0], fqo[1][1]);
            }
            else
                DrawEllipse(gr, ww);
            base.Draw(gr, ww, param);
        }

        /// <summary>
        /// Any exception is logged through Utils.LogException and swallowed, so a failed frame
        /// stops drawing without breaking painting.
        /// </summary>
        private void DrawEllipse(Graphics gr, Charting.ChartWindow ww)
        {
            try
            {
                // A live preview is only considered while a point is selected, the left mouse
                // button is up and fqr is a ColoredDrawingTool.
                if (fqv.SelectedPoint >= 0 && Control.MouseButtons != MouseButtons.Left && fqr is ChartTools2.ColoredDrawingTool)
                {
                    double[] point2;
                    double[] point3;
                    // Passing false for updateLastB and useLastB means asu is neither changed nor
                    // read here, so the handles come from the freshly computed b.
                    var ellipsePoints = this.CalculateEllipsePoints(ww, out point2, out point3, fqv.SelectedPoint, false, false, null);
                    // The handle positions come back as time/price values and are mapped to pixels
                    // with TimeToPixel and PriceToValue so they can be compared with fqo.
                    Point p2Screen = new Point((int)ww.fie.TimeToPixel((decimal)(point2[0]), (ConversionOptions)null), (int)ww.fie.PriceToValue(point2[1]));
                    Point p3Screen = new Point((int)ww.fie.TimeToPixel((decimal)(point3[0]), (ConversionOptions)null), (int)ww.fie.PriceToValue(point3[1]));
                    // If any coordinate of either handle differs from the stored fqo[2] or fqo[3]
                    // by more than 2 pixels, the freshly computed outline and handles are drawn.
                    // Within 2 pixels nothing extra is drawn.
                    if (Math.Abs(p2Screen.X - this.fqo[2][0]) > 2
                    || Math.Abs(p2Screen.Y - this.fqo[2][1]) > 2
                    || Math.Abs(p3Screen.Y - this.fqo[3][1]) > 2
                    || Math.Abs(p3Screen.X - this.fqo[3][0]) > 2)
                    {
                        var screenPoints = new List<Point>();
                        for (int i = 0; i < ellipsePoints.Count; i++)
                        {
                            screenPoints.Add(new Point((int)ww.fie.TimeToPixel((decimal)(ellipsePoints[i][0]), (ConversionOptions)null), (int)ww.fie.PriceToValue(ellipsePoints[i][1])));
                        }

                        this.DrawPoint(gr, ww, p2Screen.X, p2Screen.Y);
                        this.DrawPoint(gr, ww, p3Screen.X, p3Screen.Y);

                        var pen = fqr.BorderPen;
                        // The preview needs more than four samples before a closed curve is drawn.
                        if (screenPoints.Count > 4)
                        {
                            // The preview is drawn only when the first screenPolyline point has
                            // both coordinates strictly inside ±9.999999999999999E+08.
                            if (!(screenPolyline[0].X >= 9.999999999999999E+08))
                            {
                                if (!(screenPolyline[0].Y >= 9.999999999999999E+08))
                                {
                                    if (!(screenPolyline[0].X <= -9.999999999999999E+08))
                                    {
                                        if (!(screenPolyline[0].Y <= -9.999999999999999E+08))
                                        {
                                            gr.DrawClosedCurve(pen, screenPoints.ToArray());
                                            ChartTools2.ColoredDrawingTool adPlot = fqr as ChartTools2.ColoredDrawingTool;
                                            // The fill is applied only when gnc is set, and the
                                            // cast result is checked for null first.
                                            if (adPlot != null && adPlot.gnc)
                                            {
                                                Brush brush = adPlot.FillBrush2;
                                                gr.FillClosedCurve(brush, screenPoints.ToArray());
                                            }
                                        }
                                    }
                                }
                            }


                        }
                    }
                }

                // The stored outline is drawn on every call after the preview step, so both curves
                // appear when the preview ran.
                var pointsArray = screenPolyline.ToArray();
                if (pointsArray.Length > 2)
                {
                    // A closed curve needs more than two points, and the same bounds test on the
                    // first point applies as for the preview.
                    if (!(screenPolyline[0].X >= 9.999999999999999E+08))
                    {
                        if (!(screenPolyline[0].Y >= 9.999999999999999E+08))
                        {
                            if (!(screenPolyline[0].X <= -9.999999999999999E+08))
                            {
                                if (!(screenPolyline[0].Y <= -9.999999999999999E+08))
                                {
                                    gr.DrawClosedCurve(fqr.BorderPen, pointsArray);
                                    ChartTools2.ColoredDrawingTool adPlot = fqr as ChartTools2.ColoredDrawingTool;
                                    if (adPlot.gnc)
                                        gr.FillClosedCurve(adPlot.FillBrush2, pointsArray);
                                }
                            }
                        }
                    }



                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

        }


        /// <summary>
        /// After the base handling, fsp values 0 and 1 set ast. The next UpdateAdditionalPoints
        /// then recomputes the minor axis and stores it in asu instead of reusing the remembered
        /// one.
        /// </summary>
        public override void ProcessMoveStart(int x, int y)
        {
            base.ProcessMoveStart(x, y);
            if (fqw.fsp == 0 || fqw.fsp == 1)
                ast = true;
        }

        /// <summary>
        /// Recalculates the outline after a point moves and writes it into fqr.gcq. movePointNo 3
        /// takes the minor axis from fqo[3], and every other value takes it from fqo[2].
        /// </summary>
        internal override void UpdateAdditionalPoints(Charting.ChartWindow ww, int movePointNo, Charting.ChartSeries2 cashItemSeries = null)
        {
            try
            {
                UpdateScreenPointsALL(ww, cashItemSeries, true);
                double[] point2, point3;
                // asu is refreshed when point 2 or 3 moves, on a full update (-1), or after a move
                // start that set ast. Because useLastB is !ast, moving point 0 or 1 otherwise
                // keeps the remembered minor axis for the handles.
                var updateLastB = movePointNo == 3 || movePointNo == 2 || movePointNo == -1 || ast;
                var additionalPoints = this.CalculateEllipsePoints(ww, out point2, out point3, movePointNo, updateLastB, !ast, cashItemSeries);
                // The clone lets fqr's points be replaced with a single assignment to gcq at the
                // end.
                var points = this.fqr.ClonePoints();
                points[2] = point2;
                // points[3] is written only when there are more than three base points.
                if (this.fqr.BasePointsCount > 3)
                    points[3] = point3;
                // Samples go directly after the base points. The loop stops when either the
                // samples or the array run out, so extra samples are dropped and unfilled slots
                // keep their old values.
                for (var i = 0; i < additionalPoints.Count && points.Length > this.fqr.BasePointsCount + i; ++i)
                {
                    points[this.fqr.BasePointsCount + i] = additionalPoints[i];
                }

                this.fqr.gcq = points;
                // ast is cleared only after a successful update; an exception before this leaves
                // it set for the next call.
                ast = false;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

        }

        /// <summary>
        /// Returns the sampled outline in time/price form, and returns through point2 and point3
        /// the two handle positions at the ends of the minor axis.
        /// </summary>
        private List<double[]> CalculateEllipsePoints(Charting.ChartWindow ww, out double[] point2, out double[] point3, int pointNo, bool updateLastB, bool useLastB, Charting.ChartSeries2 cashItemSeries = null)
        {
            point2 = new double[2];
            point3 = new double[2];
            var returnValues = new List<double[]>();

            var from = new Point(fqo[0][0], fqo[0][1]);
            var to = new Point(fqo[1][0], fqo[1][1]);
            // Orders the axis ends so that from is the point with the smaller X.
            if (fqo[1][0] < fqo[0][0])
            {
                from.X = fqo[1][0];
                from.Y = fqo[1][1];
                to.X = fqo[0][0];
                to.Y = fqo[0][1];
            }

            double deltaY = to.Y - from.Y;
            double deltaX = to.X - from.X;
            // Coincident axis ends return an empty list and leave point2 and point3 at {0,0}.
            if (deltaY == 0 && deltaX == 0) return returnValues;
            var midPointX = (to.X + from.X) / 2.0;
            var midPointY = (to.Y + from.Y) / 2.0;
            // When deltaX is 0 the division is infinite and Atan returns ±π/2, so a vertical axis
            // still gets an angle.
            var alpha = Math.Atan(deltaY / Math.Abs(deltaX));

            if (deltaX < 0)
                alpha += Math.PI / 2;

            // a is the semi-axis along the drawn axis. Ends (100,200) and (300,200) give a = 100,
            // midpoint (200,200) and alpha = 0.
            var a = Math.Sqrt(deltaX * deltaX + deltaY * deltaY) / 2;

            double delta = 0;

            var b = 0.0;
            if (pointNo != 3)
            {
                var distanceX = fqo[2][0] - midPointX;
                // Y is taken as midpoint minus point, so a handle above the midpoint on screen
                // gives a positive distanceY.
                var distanceY = midPointY - fqo[2][1];
                if (distanceX != 0 || distanceY != 0)
                {
                    delta = Math.Atan(distanceY / Math.Abs(distanceX));
                    // b is the handle's distance projected across the axis. With the example axis
                    // and fqo[2] = (200,150): distanceX = 0, distanceY = 50, Atan(50/0) = π/2, the
                    // distanceX > 0 test fails, and sin(π/2 − 0) = 1, so b = 50.
                    b = Math.Sqrt(distanceX * distanceX + distanceY * distanceY)
                        * Math.Sin(distanceX > 0 ? delta + alpha : delta - alpha);
                }
                else
                    b = 0;
            }
            else
            {
                // Moving point 3 derives b from fqo[3] in the same way. fqo[3] = (200,250) gives b
                // = -50, which is the same ellipse traced in the other direction.
                var distanceX = fqo[3][0] - midPointX;
                var distanceY = midPointY - fqo[3][1];
                if (distanceX != 0 || distanceY != 0)
                {
                    delta = Math.Atan(distanceY / Math.Abs(distanceX));

                    b = Math.Sqrt(distanceX * distanceX + distanceY * distanceY)
                        * Math.Sin(distanceX > 0 ? delta + alpha : delta - alpha);
                }
                else
                    b = 0;
            }

            double x = 0, y = 0;
            // No samples are produced when AdditionalPointsCount is 0, but the handle positions
            // are still computed.
            if (fqr.AdditionalPointsCount != 0)
            {

                // The step divides 2·3.14 into AdditionalPointsCount equal parts; for example, 20
                // gives a step of 0.314.
                var delta2 = 2 * 3.14 / fqr.AdditionalPointsCount;
                for (delta = 0; delta < 2 * 3.14; delta += delta2)
                {
                    // Point on an ellipse with semi-axes a and b rotated by alpha, relative to the
                    // midpoint; with alpha = 0 it reduces to (a·cosθ, b·sinθ).
                    x = a * Math.Cos(delta) * Math.Cos(alpha) -
                        b * Math.Sin(delta) * Math.Sin(alpha);
                    y = b * Math.Cos(alpha) * Math.Sin(delta) +
                        a * Math.Cos(delta) * Math.Sin(alpha);

                    // X goes through PixelToTime. Y goes through PriceToPixel, and for scale types
                    // ckx and gre also through LogScale or InverseLogScale FromScale; without a
                    // series the PriceToPixel result is kept.
                    if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == Charting.DataMode.ckx)
                        returnValues.Add(new[]
                        {
                            (double)ww.fie.PixelToTime(x+midPointX),
                            (double)cashItemSeries.Settings.LogScale
                                .FromScale(ww.fie.PriceToPixel(midPointY+y))
                        });
                    else
                        if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == Charting.DataMode.gre)
                        returnValues.Add(new[]
                        {
                            (double)ww.fie.PixelToTime(x+midPointX),
                            (double)cashItemSeries.Settings.InverseLogScale
                                .FromScale(ww.fie.PriceToPixel(midPointY+y))
                        });
                    else
                        returnValues.Add(new[]
                        {
                            (double)ww.fie.PixelToTime(x+midPointX),
                            ww.fie.PriceToPixel(midPointY+y)
                        });
                }
            }

            if (updateLastB)
            {
                // A zero b never overwrites asu, so a handle dropped onto the axis keeps the last
                // non-zero minor axis.
                if (b != 0)
                {
                    asu = b;

                }
            }
            // The handles may use the remembered asu, while the samples above always use the
            // current b.
            var minorAxis = useLastB ? this.asu : b;
            // θ = −π/2 makes the start point the end of the minor axis, at midpoint +
            // minorAxis·(sin α, −cos α). That is (200,150) in the example with minorAxis 50.
            delta = -Math.PI / 2;

            var startPointX = midPointX + a * Math.Cos(delta) * Math.Cos(alpha) - minorAxis * Math.Sin(delta) * Math.Sin(alpha);
            var startPointY = midPointY + minorAxis * Math.Cos(alpha) * Math.Sin(delta) +
                a * Math.Cos(delta) * Math.Sin(alpha);
            point2[0] = (double)ww.fie.PixelToTime(startPointX);
            // point3 is the start point reflected through the midpoint (2·mid − start), which is
            // (200,250) in the example.
            point3[0] = (double)ww.fie.PixelToTime(startPointX + (midPointX - startPointX) * 2);
            // The Y values of both handles follow the same scale-type conversion as the samples.
            if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == Charting.DataMode.ckx)
            {
                point2[1] = cashItemSeries.Settings.LogScale
                    .FromScale(ww.fie.PriceToPixel(startPointY));
                point3[1] = cashItemSeries.Settings.LogScale
                    .FromScale(ww.fie.PriceToPixel(startPointY + (midPointY - startPointY) * 2));
            }
            else
            if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == Charting.DataMode.gre)
            {
                point2[1] = cashItemSeries.Settings.InverseLogScale
                    .FromScale(ww.fie.PriceToPixel(startPointY));
                point3[1] = cashItemSeries.Settings.InverseLogScale
                    .FromScale(ww.fie.PriceToPixel(startPointY + (midPointY - startPointY) * 2));
            }
            else
            {
                point2[1] = ww.fie.PriceToPixel(startPointY);
                point3[1] = ww.fie.PriceToPixel(startPointY + (midPointY - startPointY) * 2);
            }

            return returnValues;
        }

        /// <summary>
        /// This override and callBack only forward to PolylineTool.
        /// </summary>
        public override ArrayList Properties => base.Properties;

        public override void callBack(ArrayList values)
        {
            base.callBack(values);
        }

        /// <summary>
        /// Handles are drawn first, and the outline is redrawn with HandlePen only while
        /// IsPointerOnDrawing is true.
        /// </summary>
        protected override void DrawSelection(Graphics gr, Charting.ChartWindow ww)
        {
            DrawAllPoints(gr, ww);

            if (IsPointerOnDrawing())
            {
                var points = this.screenPolyline.ToArray();
                gr.DrawClosedCurve(fqr.HandlePen, points);
            }

        }

        /// <summary>
        /// After the base lines, adds the line between fqo[0] and fqo[1] with no ray.
        /// </summary>
        protected override void DrawGeneratixLines(Graphics gr, Charting.ChartWindow ww)
        {
            base.DrawGeneratixLines(gr, ww);
            this.DrawLineWithRay(gr, ww, fqo[0][0], fqo[0][1], fqo[1][0], fqo[1][1], RayDirection.None);
        }

        #region Fields the code above uses

        /// <summary>
        /// Set by ProcessMoveStart and cleared by UpdateAdditionalPoints; while it is set, the
        /// minor axis is recomputed rather than taken from asu.
        /// </summary>
        protected internal bool ast;
        /// <summary>
        /// Last non-zero minor axis stored by CalculateEllipsePoints, reused for the handle
        /// positions when useLastB is true.
        /// </summary>
        protected internal double asu;

        #endregion
    }
}
