/*
 * Draws Fibonacci arcs: for each level, a circle or half circle centred on the second anchor. Its
 * radius is the level's percentage of the distance between the two anchors, and each level gets a
 * price caption. GetShapePoints samples every level as a block of about 40 points in chart
 * coordinates, and UpdateAdditionalPoints stores them after the two anchors in the tool's shape
 * points. DrawCircleF slices curvePoints in matching 40-point blocks. radiusScreenvalue records
 * the anchor distance used for the last sampling; while a handle is selected and the live distance
 * differs, DrawRadialLines previews the arcs directly from the anchors. CorrectLocation moves
 * captions that would leave the window to where the arc's bounds cross the window edges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Charts.Drawings;
using ChartTools;
using com.TalnoNor.Trading.util;
using Localization;

namespace Charting.Tools
{
    public partial class FibonacciLevelsTool : LineToolBase
    {
        public FibonacciLevelsTool(ChartDrawingTool dcTool) : base(dcTool)
        {
            // numLevels is read through the as cast, so the tool passed in must be a
            // FibonacciArcTool.
            backPoints = new Point[3];
            numLevels = (this.dcTool as FibonacciArcTool).RetLevels.Length;
        }

        private void DrawRadialLines(Graphics gr, ChartWindow2 ww, Boolean highlight)
        {
            FibonacciArcTool fdt = dcTool as FibonacciArcTool;
            FibonacciLevel[] lvls = fdt.RetLevels;
            Pen sPen = highlight ? dcTool.HighlightLinePen : dcTool.StylePen;
            Boolean arc = fdt.ShowSemiCircle;
            // d and e are the screen offsets from the first anchor to the second, and their length
            // f is the 100% radius.
            Int32 d = screenPoints[1][1] - screenPoints[0][1];
            Int32 e = screenPoints[1][0] - screenPoints[0][0];

            for (Int32 cnt = 0; cnt < lvls.Length; cnt++)
            {
                // Level values are percentages, and levels below 1.0 are not drawn here or in
                // DrawCircleF.
                if (lvls[cnt].GetLevelValue() >= 1.0)
                {
                    double f = Math.Sqrt((d * d) + (e * e));
                    if (f > 0)
                    {
                        // GDI+ angles run clockwise from the positive X axis. A start of 180 with
                        // a sweep of 180 draws the upper half. A start of 0, chosen when the first
                        // anchor lies below the centre, draws the lower half. ShowSemiCircle
                        // widens the sweep to 360, which gives a full circle.
                        Single g = 180;
                        Single i = 180;

                        if (arc)
                        {
                            i = 360;
                        }

                        if (screenPoints[0][1] > screenPoints[1][1])
                        {
                            g = 0;
                        }

                        // The bounding square is centred on the second anchor with side
                        // 2·f·level/100. For example, f = 200 and level 61.8 give a radius of
                        // 123.6 and a square about 247 pixels wide.
                        gr.DrawArc(sPen, (Int32)(screenPoints[1][0] - f * lvls[cnt].GetLevelValue() / 100),
                            (Int32)(screenPoints[1][1] - f * lvls[cnt].GetLevelValue() / 100),
                            (Int32)(2 * f * lvls[cnt].GetLevelValue() / 100),
                            (Int32)(2 * f * lvls[cnt].GetLevelValue() / 100), g, i);
                    }
                }
            }
        }

        protected override void DrawSelection(Graphics gr, ChartWindow2 ww)
        {
            if (IsArcDrawn())
            {
                DrawCircleF(gr, ww, true);
            }

            DrawAllPoints(gr, ww);
        }
        public override void Draw(Graphics gr, ChartWindow2 ww, DrawParams param)
        {
            DrawCircleF(gr, ww, false);
            base.Draw(gr, ww, param);
        }

        private void DrawCircleF(Graphics gr, ChartWindow2 ww, Boolean highlight)
        {
            try
            {
                // Nothing is drawn until curve points exist.
                if (curvePoints == null)
                {
                    return;
                }
                double radiusScreen = (double)GeometryHelper.DistanceBtwTwoPoints(new Point(screenPoints[1][0], screenPoints[1][1]), new Point(screenPoints[0][0], screenPoints[0][1]));
                // The preview arcs appear only while a handle is selected, the left button is up,
                // and the anchor distance is at least 0.2 px away from the one the stored curve
                // was sampled at. That is, they appear while the stored curve no longer matches
                // the handles.
                if (tool.SelectedPointNo >= (Int32)0 && System.Windows.Forms.Control.MouseButtons != MouseButtons.Left && System.Math.Abs(radiusScreen - this.radiusScreenvalue) >= 0.2)
                {
                    DrawRadialLines(gr, ww, true);
                }

                FibonacciArcTool fdt = dcTool as FibonacciArcTool;
                FibonacciLevel[] lvls = fdt.RetLevels;
                double[][] shpPoints = fdt.dcShapePoints;
                // The highlight pen marks the outline while the tool is being moved.
                Pen sPen = tool.Status == DrawMode.Movement ? dcTool.HighlightLinePen : dcTool.StylePen;
                Boolean arcFlag = fdt.ShowSemiCircle;
                // The arcs are skipped when the first stored curve point lies at or beyond
                // ±999999999 on either axis.
                if (!((curvePoints[0].X >= 999999999)) && !((curvePoints[0].Y >= 999999999)) && !((curvePoints[0].X <= -999999999)) && !((curvePoints[0].Y <= -999999999)))
                {
                    for (Int32 cnt = 0; cnt < lvls.Length; cnt++)
                    {
                        if (lvls[cnt].GetLevelValue() >= 1.0)
                        {
                            // Level cnt owns curve points cnt·40 onward even when lower levels are
                            // skipped, because GetShapePoints samples every level. A half arc uses
                            // the first 21 samples, angles 0 to about 3.14, which GetShapePoints
                            // turns toward the first anchor. Full arcs are closed curves and half
                            // arcs open ones. When highlighting, the selection pen is drawn first,
                            // under the normal pen.
                            PointF[] p1 = curvePoints.GetRange(cnt * 40, arcFlag ? 40 : 21).ToArray();
                            FibonacciBase.LineStyleSet lvlex = fdt.GetLineStyle(tool.Status != DrawMode.Normal, lvls, cnt);
                            if (arcFlag)
                            {
                                if (highlight)
                                {
                                    gr.DrawClosedCurve(dcTool.SelectionPen, p1);
                                }

                                gr.DrawClosedCurve(sPen, p1);
                            }
                            else
                            {
                                if (highlight)
                                {
                                    gr.DrawCurve(dcTool.SelectionPen, p1);
                                }

                                gr.DrawCurve(sPen, p1);
                            }

                            // Captions are drawn only once the 100% radius exceeds 10 pixels, so a
                            // tiny tool does not bury its arcs in text.
                            if (radiusScreen > 10)
                            {
                                using (SolidBrush brush = new SolidBrush(lvlex.CaptionFontColor))
                                {
                                    String text = FormatHelper.GenerateRetracementPriceStr(
                                            lvls[cnt].GetLevelValue(), shpPoints, dcTool.Symbol);
                                    SizeF size = gr.MeasureString(text, fdt.LabelFont);

                                    Rectangle rectangle;
                                    // The caption is placed against the bounds of the level's full
                                    // 40-point curve, not just the drawn half.
                                    using (GraphicsPath path = new GraphicsPath())
                                    {
                                        path.AddCurve(curvePoints.GetRange(cnt * 40, 40).ToArray());
                                        rectangle = Rectangle.Round(path.GetBounds());
                                    }

                                    // Candidate positions follow. point0 sits just above the
                                    // bottom of the curve bounds and point1 at their top, both one
                                    // caption-font height left of the centre. point2 is at the
                                    // circle's left end. point3 is inside its right end by the
                                    // text width plus 8. Both point2 and point3 sit one font
                                    // height above the centre line.
                                    Point point0 = new Point(screenPoints[1][0] - lvlex.CaptionFont.Height,
                                                             rectangle.Bottom - (Int32)size.Height - 4);
                                    Point point1 = new Point(screenPoints[1][0] - lvlex.CaptionFont.Height,
                                                             rectangle.Top);
                                    Point point2 = new Point(
                                        screenPoints[1][0] - (Int32)(radiusScreen * lvls[cnt].GetLevelValue() / 100),
                                        screenPoints[1][1] - lvlex.CaptionFont.Height);
                                    Point point3 = new Point(
                                        screenPoints[1][0] + (Int32)(radiusScreen * lvls[cnt].GetLevelValue() / 100) - (Int32)size.Width - 8,
                                        screenPoints[1][1] - lvlex.CaptionFont.Height);

                                    // isVertical is true when the first anchor lies above the
                                    // centre on screen.
                                    Boolean isVertical = screenPoints[0][1] < screenPoints[1][1];

                                    Point coord = new Point();
                                    // A valueTextPosition other than the four listed cases leaves
                                    // coord at (0, 0).
                                    switch (fdt.valueTextPosition)
                                    {
                                        case LabelLocation.TlBlTrContBcTcCl:
                                        case LabelLocation.TlBlTrBcContTc:
                                            if (isVertical && !fdt.ShowSemiCircle)
                                            {
                                                coord = point1;
                                            }
                                            else
                                            {
                                                coord = point0;
                                            }

                                            // Only this position, and only with ShowSemiCircle,
                                            // goes through CorrectLocation, which uses the caption
                                            // rectangle that an earlier draw recorded in
                                            // billetRects.
                                            if (fdt.valueTextPosition == LabelLocation.TlBlTrBcContTc && fdt.ShowSemiCircle)
                                            {
                                                coord = CorrectLocation(ww, point1, point0, point2, point3, coord, billetRects[cnt], isVertical, rectangle, fdt.valueTextPosition, arcFlag);
                                            }
                                            break;
                                        case LabelLocation.TrTl:
                                        case LabelLocation.TrBrBlBcContTc:
                                            if (isVertical || fdt.ShowSemiCircle)
                                            {
                                                coord = point1;
                                            }
                                            else
                                            {
                                                coord = point0;
                                            }

                                            // The same correction applies to TrBrBlBcContTc, again
                                            // only with ShowSemiCircle.
                                            if (fdt.valueTextPosition == LabelLocation.TrBrBlBcContTc && fdt.ShowSemiCircle)
                                            {
                                                coord = CorrectLocation(ww, point1, point0, point2, point3, coord, billetRects[cnt], isVertical, rectangle, fdt.valueTextPosition, arcFlag);
                                            }
                                            break;
                                    }
                                    // In Manual label mode the drawn background's rectangle is
                                    // stored per level, and CorrectLocation reads it on later
                                    // draws.
                                    if (fdt.ManualValueTextPosition == LabelMode.Manual)
                                        billetRects[cnt] = DrawBackGround(gr, text, lvlex.CaptionFont, coord);
                                    gr.DrawString(text, lvlex.CaptionFont, brush, coord);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, which ends this call's drawing.
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Tests the curve bounds, shifted into content-area coordinates, against four lines along
        /// the content area's edges. Where the arc crosses an edge and the caption overflows it,
        /// the caption moves to the crossing point, often raised by the caption height. Edges are
        /// checked right, bottom, top, then left, so a later edge can override an earlier move.
        /// </summary>
        private Point CorrectLocation(ChartWindow2 ww, Point top, Point bot, Point left, Point right, Point coords, Rectangle billetrect, bool isVertical, Rectangle rect, LabelLocation location, Boolean showFullArc)
        {
            rect.Y = rect.Y - ww.ContentRectangle.Y;

            // With ShowSemiCircle set, the arc is treated as vertical whatever the anchor order,
            // so the bot fallback below applies only without it.
            if ((dcTool as FibonacciArcTool).ShowSemiCircle)
            {
                isVertical = true;
            }

            if (!isVertical)
            {
                coords = bot;
            }

            // The right test line sits one caption width in from the right edge, so it finds where
            // the arc enters the strip that a caption needs.
            PointF rightTop = new PointF(ww.ContentRectangle.Width - billetrect.Width, 0f);
            PointF rightBottom = new PointF(ww.ContentRectangle.Width - billetrect.Width, ww.ContentRectangle.Height);
            PointF bottomLeft = new PointF(0f, ww.ContentRectangle.Height);
            PointF bottomRight = new PointF(ww.ContentRectangle.Width, ww.ContentRectangle.Height);
            PointF topLeft = new PointF(0f, 0f);
            PointF topRight = new PointF(ww.ContentRectangle.Width, 0f);
            PointF leftTop = new PointF(ww.ContentRectangle.Left, 0f);
            PointF leftBottom = new PointF(ww.ContentRectangle.Left, ww.ContentRectangle.Height);

            bool moved = false;
            PointF[] p1 = GeometryHelper.GetIntersectionPoints(rect, rightTop, rightBottom, true); // right blank
            if (p1.Length != 0)
            {
                // && binds tighter than ||, so !showFullArc limits only the TlBlTrBcContTc case,
                // here and in the left-edge test.
                if ((location == LabelLocation.TrBrBlBcContTc || location == LabelLocation.TlBlTrBcContTc && !showFullArc) && isVertical)
                {
                    if (coords.X + billetrect.Width >= ww.ContentRectangle.Right)
                    {
                        // When the arc crosses the line twice, the second crossing is used.
                        if (p1.Length > 1)
                            coords = Point.Round(p1[1]);
                        else
                            coords = Point.Round(p1[0]);
                        moved = true;
                    }
                }
                else if (location == LabelLocation.TlBlTrBcContTc || !isVertical)
                {
                    if (coords.X + billetrect.Width >= ww.ContentRectangle.Right)
                    {
                        coords = Point.Round(p1[0]);
                        coords.Y -= billetrect.Height;
                        moved = true;
                    }
                }
            }
            else if (p1.Length == 0)
            {
                // With no crossing on the right, an overflowing TrBrBlBcContTc caption moves to
                // point2 at the circle's left end. It is not marked as moved because that point is
                // already in window coordinates.
                if (coords.X + billetrect.Width >= ww.ContentRectangle.Right && location == LabelLocation.TrBrBlBcContTc)
                {
                    coords = left;
                }

            }
            p1 = GeometryHelper.GetIntersectionPoints(rect, bottomLeft, bottomRight, true); //bottom
            if (p1.Length != 0)
            {
                if (location == LabelLocation.TrBrBlBcContTc && isVertical)
                {
                    if (coords.Y + billetrect.Height >= ww.ContentRectangle.Bottom)
                    {
                        if (p1.Length > 1)
                            coords = Point.Round(p1[1]);
                        else
                            coords = Point.Round(p1[0]);

                        coords.Y -= billetrect.Height;
                        moved = true;
                    }
                }
                else if (location == LabelLocation.TlBlTrBcContTc || location == LabelLocation.TrBrBlBcContTc)
                {
                    if (!isVertical || showFullArc)
                    {
                        if (p1.Length > 1)
                        {
                            // Of two crossings, the one on the caption's side of the window's
                            // middle is taken: p1[1] right of centre, p1[0] otherwise.
                            if (coords.X > (ww.ContentRectangle.Width / 2))
                                coords = Point.Round(p1[1]);
                            else
                                coords = Point.Round(p1[0]);
                        }
                        else
                            coords = Point.Round(p1[0]);

                        coords.Y -= billetrect.Height;
                        moved = true;
                    }
                }
            }
            p1 = GeometryHelper.GetIntersectionPoints(rect, topLeft, topRight, true); //top
            if (p1.Length != 0)
            {
                if (location == LabelLocation.TrBrBlBcContTc && (isVertical || showFullArc) || location == LabelLocation.TlBlTrBcContTc && isVertical && !showFullArc)
                {
                    if (p1.Length > 1)
                    {
                        if (coords.X > (ww.ContentRectangle.Width / 2))
                            coords = Point.Round(p1[1]);
                        else
                            coords = Point.Round(p1[0]);
                    }
                    else
                        coords = Point.Round(p1[0]);
                    moved = true;
                }
            }
            p1 = GeometryHelper.GetIntersectionPoints(rect, leftTop, leftBottom, true); //Left
            if (p1.Length != 0)
            {
                if (coords.X <= ww.ContentRectangle.Left)
                {
                    if ((location == LabelLocation.TrBrBlBcContTc || location == LabelLocation.TlBlTrBcContTc && !showFullArc) && isVertical)
                    {
                        if (p1.Length > 1)
                            coords = Point.Round(p1[1]);
                        else
                            coords = Point.Round(p1[0]);
                        moved = true;
                    }
                    else if (location == LabelLocation.TlBlTrBcContTc || !isVertical)
                    {
                        coords = Point.Round(p1[0]);
                        coords.Y -= billetrect.Height;
                        moved = true;
                    }
                }
            }
            // Only crossing points were computed in content coordinates, so only a moved caption
            // gets the content area's top added back.
            if (moved)
                coords.Y += ww.ContentRectangle.Y;
            return coords;
        }

        public override void UpdateScreenPoints(ChartWindow2 ww, CashSeries cashItemSeries = null)
        {
            base.UpdateScreenPoints(ww, cashItemSeries);

            // UpdateScr asks for the level curves to be rebuilt. It is cleared before the rebuild,
            // so each request is served once.
            if (dcTool.UpdateScr)
            {
                dcTool.UpdateScr = false;
                UpdateAdditionalPoints(ww, -1, cashItemSeries);
            }
        }

        internal override void UpdateAdditionalPoints(ChartWindow2 ww, Int32 movePointNo, CashSeries cashItemSeries = null)
        {
            // GetShapePoints reads screenPoints, so UpdateScreenPointsALL runs before sampling and
            // again after the new points are stored.
            UpdateScreenPointsALL(ww, cashItemSeries, true);

            List<double[]> points = GetShapePoints(ww, cashItemSeries);

            Double[][] sPoints = dcTool.ClonePoints();

            // Slots from index 2 onward take the samples in order. Slots beyond the sample count
            // get a copy of slot 2, which by then holds the first sample if there is any.
            for (Int32 cnt = 0; cnt < sPoints.Length - 2; cnt++)
            {
                if (cnt < points.Count)
                    sPoints[2 + cnt] = points[cnt];
                else
                    sPoints[2 + cnt] = new Double[] { sPoints[2][0], sPoints[2][1] };
            }

            dcTool.dcShapePoints = sPoints;

            UpdateScreenPointsALL(ww, cashItemSeries, false);
        }

        List<double[]> GetShapePoints(ChartWindow2 ww, CashSeries cashItemSeries)
        {
            List<double[]> shapePoints = new List<double[]>();
            var h = screenPoints[1][0];
            var k = screenPoints[1][1];
            Double alf = 0;
            Double alpha = 0;
            // Recorded so DrawCircleF can tell when the handles have moved away from the geometry
            // sampled here; callBack resets it to 0.
            radiusScreenvalue = (double)GeometryHelper.DistanceBtwTwoPoints(new Point(screenPoints[1][0], screenPoints[1][1]), new Point(screenPoints[0][0], screenPoints[0][1]));
            // A step of 0.157 radians up to 6.28 gives about 40 samples per level (40 · 0.157 =
            // 6.28), the block size DrawCircleF slices by.
            Double Step = 0.157;
            FibonacciArcTool fdt = dcTool as FibonacciArcTool;
            FibonacciLevel[] lvls = fdt.RetLevels;
            // Every level is sampled, including those under 1.0 that are never drawn, so the block
            // offsets stay aligned with the level index.
            for (Int32 cnt1 = 0; cnt1 < lvls.Length; cnt1++)
            {
                Double radius = (radiusScreenvalue * lvls[cnt1].GetLevelValue() / 100.00);
                // radius is the horizontal semi-axis and radius1 the vertical one. radius1 is
                // negated when the centre lies below the first anchor on screen, so angles 0 to π
                // always trace the half facing the first anchor. With alf fixed at 0 there is no
                // rotation, and each level is a circle with x = radius·cos α and y = radius1·sin
                // α. For example, a 100% radius of 200 and level 38.2 give 76.4.
                Double radius1 = radiusScreenvalue * (screenPoints[1][1] > screenPoints[0][1] ? -1 : 1) * lvls[cnt1].GetLevelValue() / 100.00;
                // A zero radius, from a zero level or coincident anchors, still adds its samples at
                // the centre, so every level keeps its block of 40 used when drawing.
                {
                    alpha = 0;
                    while (alpha < 6.28)
                    {
                        Double x = ((radius * (Math.Cos(alpha)) * (Math.Cos(alf)) - (radius1) * (Math.Sin(alpha)) * (Math.Sin(alf))));
                        Double y = (((radius1) * (Math.Cos(alf)) * (Math.Sin(alpha)) + radius * (Math.Cos(alpha)) * (Math.Sin(alf))));
                        if (cashItemSeries != null && cashItemSeries.HighLowSeries.RefType == PriceDisplayMode.High)
                            shapePoints.Add(new double[] { (double)ww.Scale.GetCashItemIndex(x + h), cashItemSeries.HighLowSeries.CrossHigh.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(k + y)) });
                        else if (cashItemSeries != null && cashItemSeries.HighLowSeries.RefType == PriceDisplayMode.Low)
                            shapePoints.Add(new double[] { (double)ww.Scale.GetCashItemIndex(x + h), cashItemSeries.HighLowSeries.CrossLow.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(k + y)) });
                        else
                            shapePoints.Add(new double[] { (double)ww.Scale.GetCashItemIndex(x + h), ww.Scale.GetPriceFromScreenOffset(k + y) });
                        alpha = alpha + Step;
                    }
                }
            }
            return shapePoints;
        }

        protected override void DrawGeneratixLines(Graphics gr, ChartWindow2 ww)
        {
            // Only the segment between the anchors is drawn as a construction line; the base
            // class's construction lines are not drawn.
            DrawGenLine(gr, ww, screenPoints[0][0], screenPoints[0][1], screenPoints[1][0], screenPoints[1][1], LineStyle.NoFill);
        }

        public override ArrayList Properties
        {
            get
            {
                return base.Properties;
            }
        }

        public override void callBack(ArrayList v)
        {
            base.callBack(v);
            // Zeroing the recorded radius makes DrawCircleF treat the stored curve as out of date
            // after a property change, until GetShapePoints runs again.
            radiusScreenvalue = 0;
        }
    }
}
