/*
 * Draws Fibonacci arcs centred on the pixel point fqo[1], one per level in gjy, each with a radius
 * of the fqo[0]–fqo[1] distance times Level/100. CalculateArcPoints samples a full circle per
 * level into one flat list, and UpdateAdditionalPoints stores that list after the first two points
 * in fqr.gcq. DrawArcs reads screenPolyline back in 40-point blocks per level, drawing half or
 * full curves depending on gmh, and draws labels whose position AdjustLabelPosition may move onto
 * window edges the arc crosses. asy holds the length used at the last sampling. When that length
 * drifts from the current one while a handle is selected, DrawArcOutlines also draws arcs straight
 * from the points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.util;
using ChartTools;
using Charting;

namespace App.Drawing
{
    using Charting = global::Charting;
    public partial class FibonacciArcTool : Charting.PolylineTool
    {
        /// <summary>
        /// fqr must be a ChartTools2.FibonacciArcTool here; otherwise the as-cast yields null and
        /// reading gjy throws NullReferenceException.
        /// </summary>
        public FibonacciArcTool(DrawingTool dcTool)
            : base(dcTool)
        {
            asx = new Point[3];
            BilletCount = (fqr as ChartTools2.FibonacciArcTool).gjy.Length;
        }

        /// <summary>
        /// Draws every level of at least 1 with Graphics.DrawArc from the current fqo points,
        /// bypassing screenPolyline. DrawArcs calls it when the stored samples lag behind the
        /// points.
        /// </summary>
        private void DrawArcOutlines(Graphics gr, Charting.ChartWindow ww, bool highlight)
        {
            var arcTool = fqr as ChartTools2.FibonacciArcTool;
            var arcs = arcTool.gjy;
            var fillColors = arcTool.gcq;
            // highlight selects HoverPen2; otherwise BorderPen is used.
            var pen = highlight ? fqr.HoverPen2 : fqr.BorderPen;
            var labelFont = arcTool.gcs;
            var fillArea = arcTool.ForeColor;
            var fullArc = arcTool.gmh;
            var deltaY = fqo[1][1] - fqo[0][1];
            var deltaX = fqo[1][0] - fqo[0][0];

            for (var i = 0; i < arcs.Length; i++)
            {
                // Levels below 1 are skipped; Level acts as a percentage of the fqo[0]–fqo[1]
                // distance.
                if (arcs[i].Level < 1.00)
                    continue;

                var length = Math.Sqrt(deltaY * deltaY + deltaX * deltaX);

                if (length > 0)
                {
                    // GDI+ angles run clockwise from the +X axis with Y pointing down, so a start
                    // of 180 with a 180 sweep is the upper half and a start of 0 is the lower
                    // half. The lower half is used when fqo[0] lies below fqo[1], so a half arc
                    // faces the first point.
                    float startAngle = 180;
                    float sweepAngle = 180;
                    if (fullArc)
                    {
                        sweepAngle = 360;
                    }

                    if (fqo[0][1] > fqo[1][1])
                    {
                        startAngle = 0;
                    }

                    // The bounding square is centred on fqo[1] with side 2r, where r =
                    // length·Level/100. For example, length 200 and Level 61.8 give r = 123.6 and
                    // a square 247 pixels wide.
                    gr.DrawArc(pen,
                        (int)(fqo[1][0] - length * arcs[i].Level / 100.00),
                        (int)(fqo[1][1] - length * arcs[i].Level / 100.00),
                        (int)(2 * length * arcs[i].Level / 100.00),
                        (int)(2 * length * arcs[i].Level / 100.00), 
                        startAngle, sweepAngle);
                }
            }
        }


        /// <summary>
        /// Arcs are redrawn highlighted only while the pointer is on the drawing, and handles are
        /// always drawn after them.
        /// </summary>
        protected override void DrawSelection(Graphics gr, Charting.ChartWindow ww)
        {
            if (IsPointerOnDrawing())
                DrawArcs(gr, ww, true);
            DrawAllPoints(gr, ww);
        }

        /// <summary>
        /// Arcs are drawn first, so base.Draw paints after them.
        /// </summary>
        public override void Draw(Graphics gr, Charting.ChartWindow ww, Charting.DrawParams param)
        {
            DrawArcs(gr, ww, false);

            base.Draw(gr, ww, param);
        }

        /// <summary>
        /// Exceptions are logged and swallowed, and nothing is drawn while screenPolyline is null.
        /// </summary>
        private void DrawArcs(Graphics gr, Charting.ChartWindow ww, bool highlight)
        {
            try
            {
                if (this.screenPolyline == null)
                    return;
                var length = (double)DistanceMath.Distance(new Point(fqo[1][0], fqo[1][1]),
                            new Point(fqo[0][0], fqo[0][1]));


                // A length change of 0.2 pixels or more against asy means the samples lag behind
                // the points. In that case, while a point is selected and the left button is up,
                // outlines are also drawn directly. Because callBack sets asy to 0, this stays
                // true until resampling.
                if (fqv.SelectedPoint >= 0 && Control.MouseButtons != MouseButtons.Left && Math.Abs(length - asy) >= 0.2)
                {
                    this.DrawArcOutlines(gr, ww, true);
                }

                var arcTool = fqr as ChartTools2.FibonacciArcTool;
                var arcs = arcTool.gjy;
                var fillColors = arcTool.gcq;
                // Hover mode strokes the curves with HoverPen2, and every other mode uses
                // BorderPen.
                var pen = fqv.Mode == Charting.ChartMode.Hover
                    ? fqr.HoverPen2
                    : fqr.BorderPen;
                var labelFont = arcTool.gcs;
                var fillArea = arcTool.ForeColor;
                var fullArc = arcTool.gmh;

                var deltaY = fqo[1][1] - fqo[0][1];
                var deltaX = fqo[1][0] - fqo[0][0];

                // Curves and labels are drawn only when the first screenPolyline point has both
                // coordinates strictly inside ±9.999999999999999E+08.
                if (!(this.screenPolyline[0].X >= 9.999999999999999E+08))
                {
                    if (!(this.screenPolyline[0].Y >= 9.999999999999999E+08))
                        if (!(this.screenPolyline[0].X <= -9.999999999999999E+08))
                        {
                            if (!(this.screenPolyline[0].Y <= -9.999999999999999E+08))
                                for (var i = 0; i < arcs.Length; i++)
                                {
                                    // Skipping a level keeps its index, so block i still starts at
                                    // i·40. This works because CalculateArcPoints emits samples
                                    // for every level, including those below 1.
                                    if (arcs[i].Level < 1.00)
                                        continue;

                                    // For a half arc, 21 of the 40 samples cover angles 0 to
                                    // 20·0.157 = 3.14, which is half a turn; the full arc takes
                                    // all 40 and is closed.
                                    var pointsRangeArray = screenPolyline
                                        .GetRange(i * 40, fullArc ? 40 : 21).ToArray();


                                    // Gets the style for level i, passing whether the mode is
                                    // anything other than Normal.
                                    var arcColor = arcTool.GetLevelStyle(fqv.Mode != Charting.ChartMode.Normal, arcs, i);

                                    if (fullArc)
                                    {
                                        // A highlight draws a HandlePen curve first, then the
                                        // regular pen over it.
                                        if (highlight)
                                            gr.DrawClosedCurve(fqr.HandlePen, pointsRangeArray);
                                        gr.DrawClosedCurve(pen, pointsRangeArray);
                                    }
                                    else
                                    {
                                        if (highlight)
                                            gr.DrawCurve(fqr.HandlePen, pointsRangeArray);
                                        gr.DrawCurve(pen, pointsRangeArray);
                                    }

                                    // Labels appear only when the two points are more than 10
                                    // pixels apart.
                                    if (length > 10)
                                    {
                                        using (var brush = new SolidBrush(arcColor.CaptionFontColor))
                                        {
                                            // The label text is built by FormatFibonacciLevel from
                                            // the level, gcq and the instrument.
                                            var number = Charting.ChartDrawing.FormatFibonacciLevel(arcs[i].Level, fillColors,
                                                fqr.Instrument);
                                            var stringSize = gr.MeasureString(number, arcTool.gcs);

                                            Rectangle rect;

                                            // The bounds come from the whole 40-sample block even
                                            // for a half arc, so rect spans the full circle.
                                            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                                            {
                                                path.AddCurve(screenPolyline
                                                    .GetRange(i * 40, 40).ToArray());
                                                rect = Rectangle.Round(path.GetBounds());
                                            }


                                            // Candidate anchors: coords sits above the circle's
                                            // bottom by the text height plus 4, and topCoords sits
                                            // at its top, both shifted left of the centre by the
                                            // caption font height. leftCoords and rightCoords sit
                                            // one radius either side at centre height, with
                                            // rightCoords pulled in by the text width plus 8.
                                            var coords = new Point(
                                                fqo[1][0] - arcColor.CaptionFont.Height,
                                                rect.Bottom - (int)stringSize.Height - 4);

                                            var topCoords = new Point(
                                                fqo[1][0] - arcColor.CaptionFont.Height,
                                                rect.Top);

                                            var leftCoords =
                                                new Point(
                                                    fqo[1][0] - (int)(length * arcs[i].Level / 100.00),
                                                    fqo[1][1] - arcColor.CaptionFont.Height);

                                            var rightCoords =
                                                new Point(
                                                    fqo[1][0] + (int)(length * arcs[i].Level / 100.00) -
                                                    (int)stringSize.Width - 8,
                                                    fqo[1][1] - arcColor.CaptionFont.Height);

                                            // True when fqo[0] is above fqo[1], which is when the
                                            // half arc lies above the centre.
                                            var isVertical = fqo[0][1] < fqo[1][1];

                                            var adjustedCoords = new Point();

                                            // Top alignments use the top anchor whenever the arc
                                            // is full or lies above the centre. Bottom alignments
                                            // use the top anchor only for a half arc above the
                                            // centre, where the circle's bottom is not drawn.
                                            // Alignments outside these four cases leave
                                            // adjustedCoords at (0,0).
                                            switch (arcTool.gmi)
                                            {
                                                case Charting.LabelAlignment.Bottom:
                                                case Charting.LabelAlignment.BottomFit:
                                                    if (isVertical && !arcTool.gmh)
                                                        adjustedCoords = topCoords;
                                                    else
                                                        adjustedCoords = coords;

                                                    // Fitting variants are adjusted only for full arcs.
                                                    // fqp[i] supplies the label rectangle that
                                                    // DrawRotatedText returned for this level on an
                                                    // earlier call.
                                                    if (arcTool.gmi == Charting.LabelAlignment.BottomFit && arcTool.gmh)
                                                        adjustedCoords = this.AdjustLabelPosition(ww, topCoords, coords, leftCoords, rightCoords,
                                                   adjustedCoords, fqp[i], isVertical, rect, arcTool.gmi, fullArc);

                                                    break;
                                                case Charting.LabelAlignment.Top:
                                                case Charting.LabelAlignment.TopFit:
                                                    if (isVertical || arcTool.gmh)
                                                        adjustedCoords = topCoords;
                                                    else
                                                        adjustedCoords = coords;

                                                    if (arcTool.gmi == Charting.LabelAlignment.TopFit && arcTool.gmh)
                                                        adjustedCoords = this.AdjustLabelPosition(ww, topCoords, coords, leftCoords, rightCoords,
                                                                                adjustedCoords, fqp[i], isVertical, rect, arcTool.gmi, fullArc);
                                                    break;
                                            }


                                            // The text is drawn, and fqp[i] refreshed, only when
                                            // gmj is Value; otherwise fqp keeps its earlier
                                            // rectangles.
                                            if (arcTool.gmj == ChartTools2.FibArcDataFormat.Value)
                                                fqp[i] = this.DrawRotatedText(gr, number, arcColor.CaptionFont, adjustedCoords);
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
        /// Tests the arc's bounding rect against the window's right, bottom, top and left edges, in
        /// that order, using DistanceMath.IntersectLineWithEllipse. Where an edge is crossed and
        /// the label would fall outside, coords moves to a crossing point, and later edges override
        /// earlier ones.
        /// </summary>
        private Point AdjustLabelPosition(Charting.ChartWindow ww, Point top, Point bot, Point left, Point right, Point coords,
            Rectangle billetrect, bool isVertical, Rectangle rect, Charting.LabelAlignment location, bool showFullArc)
        {
            // Shifts rect into window-relative Y to match the edge lines built from the
            // ClientRectangle width and height. The offset is added back at the end only if a
            // crossing point was used.
            rect.Y = rect.Y - ww.ClientRectangle.Y;

            // A full arc is always treated as vertical here, overriding the argument.
            if ((fqr as ChartTools2.FibonacciArcTool).gmh)
            {
                isVertical = true;
            }

            if (!isVertical)
            {
                coords = bot;
            }

            // The right test line is inset by the label width so a label placed on it still fits;
            // a width of 800 with a label width of 60 puts the line at x = 740.
            var topRect = new PointF(ww.ClientRectangle.Width - billetrect.Width, 0);
            var rightRect = new PointF(ww.ClientRectangle.Width - billetrect.Width, ww.ClientRectangle.Height);

            var botLeftRect = new PointF(0, ww.ClientRectangle.Height);
            var botRect = new PointF(ww.ClientRectangle.Width, ww.ClientRectangle.Height);
            var topLeftRect = new PointF(0, 0);
            var topRightRect = new PointF(ww.ClientRectangle.Width, 0);
            var leftTopRect = new PointF(ww.ClientRectangle.Left, 0);
            var leftBotRect = new PointF(ww.ClientRectangle.Left, ww.ClientRectangle.Height);

            var isCorner = false;

            //right
            var intersections = DistanceMath.IntersectLineWithEllipse(
                rect, topRect, rightRect, true);

            if (intersections.Length != 0)
            {
                // Because && binds tighter than ||, this means TopFit, or BottomFit on a half arc,
                // in either case together with isVertical.
                if ((location == Charting.LabelAlignment.TopFit || location == Charting.LabelAlignment.BottomFit && !showFullArc) && isVertical)
                {
                    if ((coords.X + billetrect.Width) >= ww.ClientRectangle.Right)
                    {
                        // With two crossings the second one is used.
                        coords = intersections.Length > 1 ? Point.Round(intersections[1]) : Point.Round(intersections[0]);
                        isCorner = true;
                    }
                }
                else if (location == Charting.LabelAlignment.BottomFit || !isVertical)
                {
                    if (coords.X + billetrect.Width >= ww.ClientRectangle.Right)
                    {
                        coords = Point.Round(intersections[0]);
                        // The label is lifted by its own height so it sits above the crossing
                        // point.
                        coords.Y = coords.Y - billetrect.Height;
                        isCorner = true;
                    }
                }
            }
            else
            {
                // With no right-edge crossing, a TopFit label that would overflow the right edge
                // moves to leftCoords.
                if ((coords.X + billetrect.Width) >= ww.ClientRectangle.Right && location == Charting.LabelAlignment.TopFit)
                {
                    coords = left;
                }
            }

            //bottom
            intersections = DistanceMath.IntersectLineWithEllipse(
                rect, botLeftRect, botRect, true);

            if (intersections.Length != 0)
            {
                if (location == Charting.LabelAlignment.TopFit && isVertical)
                {
                    if ((coords.Y + billetrect.Height) >= ww.ClientRectangle.Bottom)
                    {
                        coords = intersections.Length > 1 ? Point.Round(intersections[1]) : Point.Round(intersections[0]);
                        coords.Y = coords.Y - billetrect.Height;
                        isCorner = true;
                    }
                }
                else if (location == Charting.LabelAlignment.BottomFit || location == Charting.LabelAlignment.TopFit)
                {
                    if (!isVertical || showFullArc)
                    {
                        // With two crossings, the one on the label's current half of the window is
                        // taken; for a width of 800, coords.X above 400 picks the second.
                        if (intersections.Length > 1)
                            coords = coords.X > ww.ClientRectangle.Width / 2
                                         ? Point.Round(intersections[1]) 
                                         : Point.Round(intersections[0]);
                        else
                            coords = Point.Round(intersections[0]);


                        coords.Y = coords.Y - billetrect.Height;
                        isCorner = true;
                    }
                }
            }

            //top
            intersections = DistanceMath.IntersectLineWithEllipse(
                rect, topLeftRect, topRightRect, true);

            // Top-edge crossings apply to TopFit on a full or upper arc, and to BottomFit on an
            // upper half arc.
            if (intersections.Length != 0 && (location == Charting.LabelAlignment.TopFit && (isVertical || showFullArc) ||
                location == Charting.LabelAlignment.BottomFit && isVertical && !showFullArc))
            {
                if (intersections.Length > 1)
                    coords = coords.X > ww.ClientRectangle.Width / 2
                        ? Point.Round(intersections[1]) : Point.Round(intersections[0]);
                else
                    coords = Point.Round(intersections[0]);

                isCorner = true;
            }

            //left
            intersections = DistanceMath.IntersectLineWithEllipse(
                rect, leftTopRect, leftBotRect, true);

            if (intersections.Length != 0)
            {
                // Only a label already at or left of the window's left edge is moved.
                if (coords.X <= ww.ClientRectangle.Left)
                {
                    if ((location == Charting.LabelAlignment.TopFit || location == Charting.LabelAlignment.BottomFit && !showFullArc) && isVertical)
                    {
                        coords = intersections.Length > 1 ? Point.Round(intersections[1]) : Point.Round(intersections[0]);
                        isCorner = true;
                    }
                    else if (location == Charting.LabelAlignment.BottomFit || !isVertical)
                    {
                        coords = Point.Round(intersections[0]);
                        coords.Y = coords.Y - billetrect.Height;
                        isCorner = true;
                    }
                }
            }

            if (isCorner)
            {
                // Restores the ClientRectangle.Y offset removed from rect, because crossing points
                // are in window-relative Y.
                coords.Y = coords.Y + ww.ClientRectangle.Y;
            }


            return coords;
        }

        /// <summary>
        /// gdt is cleared before UpdateAdditionalPoints runs with movePointNo −1, so each request
        /// triggers exactly one resample.
        /// </summary>
        public override void UpdateScreenPoints(Charting.ChartWindow ww, Charting.ChartSeries2 cashItemSeries = null)
        {
            base.UpdateScreenPoints(ww, cashItemSeries);
            if (fqr.gdt)
            {
                fqr.gdt = false;
                UpdateAdditionalPoints(ww, -1, cashItemSeries);
            }
        }

        /// <summary>
        /// movePointNo is not used, and all levels are resampled each time. Screen points are
        /// refreshed before sampling and again after gcq is replaced.
        /// </summary>
        internal override void UpdateAdditionalPoints(Charting.ChartWindow ww, int movePointNo, Charting.ChartSeries2 cashItemSeries = null)
        {
            UpdateScreenPointsALL(ww, cashItemSeries, true);
            var array = CalculateArcPoints(ww, cashItemSeries);
            var dr = fqr.ClonePoints();
            // Slots from index 2 onward take samples in order. Surplus slots get a copy of dr[2],
            // which already holds the first sample when any samples exist.
            for (var i = 0; i < dr.Length - 2; i++)
            {
                if (i < array.Count)
                    dr[2 + i] = array[i];
                else
                    dr[2 + i] = new[] { dr[2][0], dr[2][1] };
            }

            fqr.gcq = dr;
            UpdateScreenPointsALL(ww, cashItemSeries, false);
        }

        /// <summary>
        /// Samples a circle per level around fqo[1], with radius length·Level/100, in gjy order. It
        /// also records the length used in asy for the staleness test in DrawArcs.
        /// </summary>
        private List<double[]> CalculateArcPoints(Charting.ChartWindow ww, Charting.ChartSeries2 cashItemSeries)
        {
            var returnValues = new List<double[]>();

            // startAngle is the integer 0, so Cos gives 1 and Sin gives 0 and the rotation terms
            // drop out.
            int startPointX = fqo[1][0], startPointY = fqo[1][1];
            double delta = 0, item;

            var startAngle = 0;
            // The step gives 6.28 / 0.157 = 40 intervals per circle, matching the stride DrawArcs
            // uses.
            const double delta2 = 0.157;

            var arcTool = fqr as ChartTools2.FibonacciArcTool;
            asy = (double)DistanceMath.Distance(new Point(fqo[1][0], fqo[1][1]),
                       new Point(fqo[0][0], fqo[0][1]));
            var length = asy;

            foreach (var value in arcTool.gjy)
            {
                item = length * value.Level / 100;
                // height takes its sign from the vertical offset of fqo[0]. With fqo[0] above the
                // centre it is negative, so samples from 0 to π go upward, matching the upper half
                // that DrawArcOutlines draws.
                var height = length * (fqo[1][1] > fqo[0][1] ? -1 : 1) * value.Level / 100;
                // Zero-radius levels still add their samples, all at the centre, so every later
                // level keeps the 40-sample block that DrawArcs reads by index.
                for (delta = 0; delta < 6.28; delta += delta2)
                {
                    var x = item * Math.Cos(delta) * Math.Cos(startAngle)
                            - height * Math.Sin(delta) * Math.Sin(startAngle);
                    var y = height * Math.Cos(startAngle) * Math.Sin(delta) +
                            item * Math.Cos(delta) * Math.Sin(startAngle);
                  
                    // X goes through PixelToTime. Y goes through PriceToPixel, and for scale types
                    // ckx and gre also through LogScale or InverseLogScale FromScale.
                    if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == Charting.DataMode.ckx)
                        returnValues.Add(new[]
                        {
                            (double)ww.fie.PixelToTime(x + startPointX),
                            cashItemSeries.Settings.LogScale.FromScale(ww.fie
                                    .PriceToPixel( y + startPointY))
                        });
                    else
                    if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == Charting.DataMode.gre)
                        returnValues.Add(new[]
                        {
                            (double)ww.fie.PixelToTime(x + startPointX),
                            cashItemSeries.Settings.InverseLogScale.FromScale(ww.fie
                                    .PriceToPixel( y + startPointY))
                        });
                    else
                        returnValues.Add(new[]
                    {
                        (double)ww.fie.PixelToTime(x + startPointX),
                        ww.fie.PriceToPixel(y + startPointY)
                    });
                }
            }

            return returnValues;
        }

        /// <summary>
        /// Does not call the base implementation, so only the line from fqo[0] to fqo[1] is drawn,
        /// with no ray.
        /// </summary>
        protected override void DrawGeneratixLines(Graphics gr, Charting.ChartWindow ww)
        {
            this.DrawLineWithRay(gr, ww, fqo[0][0], fqo[0][1], fqo[1][0], fqo[1][1], RayDirection.None);
        }

        public override ArrayList Properties => base.Properties;

        /// <summary>
        /// Setting asy to 0 after the base applies the new values makes DrawArcs treat the samples
        /// as stale until CalculateArcPoints runs again.
        /// </summary>
        public override void callBack(ArrayList values)
        {
            base.callBack(values);
            asy = 0;
        }

        #region Fields the code above uses

        protected internal Point[] asx;
        /// <summary>
        /// Distance between fqo[0] and fqo[1] at the last CalculateArcPoints, compared in DrawArcs
        /// with a tolerance of 0.2.
        /// </summary>
        protected internal double asy;

        #endregion
    }
    }
