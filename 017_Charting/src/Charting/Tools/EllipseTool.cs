/*
 * Draws and edits an ellipse set by two screen anchors, which are the ends of its major axis, and
 * a third point whose perpendicular distance from that axis gives the minor semi-axis.
 * GetArcPoints does the geometry in screen pixels. It samples the tilted ellipse into (bar index,
 * price) pairs and also returns the two minor-axis ends. UpdateAdditionalPoints writes those
 * results into the tool's shape points, and Draw renders the curve, or a straight line when the
 * ellipse is flat. The resetLastB and lastBValue fields carry the minor length between calls, so
 * dragging an axis end reuses the stored length instead of measuring it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Charts.Drawings;
using ChartTools;
using com.TalnoNor.Trading.util;

namespace Charting.Tools
{
    public partial class EllipseTool : LineToolBase
    {
        public EllipseTool(ChartDrawingTool tool) : base(tool)
        {
        }

        public override void Draw(Graphics gr, ChartWindow2 ww, DrawParams param)
        {
            // When the third point lies within 1 pixel of the segment between the anchors, the
            // ellipse has no visible width, so a plain line is drawn instead of a curve.
            if (GeometryHelper.DistanceToSegment(screenPoints[0], screenPoints[1], screenPoints[2][0], screenPoints[2][1]) < 1.0)
            {
                gr.DrawLine(dcTool.StylePen, screenPoints[0][0], screenPoints[0][1], screenPoints[1][0], screenPoints[1][1]);
            }
            else
            {
                DrawArc(gr, ww);
            }

            base.Draw(gr, ww, param);
        }

        private void DrawArc(Graphics gr, ChartWindow2 ww)
        {
            try
            {
                // The preview runs only while a handle is selected, the left button is up and the
                // tool is a ColoredBackgroundTool. It recomputes the minor-axis ends from the
                // current screen points and leaves the stored minor length alone, since
                // updateLastB and useLastB are both false.
                if (tool.SelectedPointNo >= (Int32)0 && System.Windows.Forms.Control.MouseButtons != MouseButtons.Left && dcTool is ColoredBackgroundTool)
                {
                    double[] arb, arc;
                    List<double[]> arShapePoints;
                    arShapePoints = GetArcPoints(ww, out arb, out arc, tool.SelectedPointNo, false, false);
                    // The returned minor-axis ends are in bar-index and price units, so they are
                    // mapped back to pixels before being compared with the handles.
                    Point[] arbPoint = { new Point((Int32)ww.Scale.GetBarPosFromCashValue((decimal)arb[0], null), (Int32)ww.Scale.GetScreenOffsetFromPrice(arb[1])),
                                       new Point((Int32)ww.Scale.GetBarPosFromCashValue((decimal)arc[0], null), (Int32)ww.Scale.GetScreenOffsetFromPrice(arc[1]))
                                   };

                    // The preview is drawn only when the recomputed minor-axis ends are more than
                    // 2 px off the third point and its reflection through the center, meaning the
                    // ellipse was changed.
                    if (System.Math.Abs(arbPoint[0].X - screenPoints[2][0]) > 2 || System.Math.Abs(arbPoint[0].Y - screenPoints[2][1]) > 2 ||
                        System.Math.Abs(arbPoint[1].Y - (screenPoints[0][1] + screenPoints[1][1] - screenPoints[2][1])) > 2 || System.Math.Abs(arbPoint[1].X - (screenPoints[0][0] + screenPoints[1][0] - screenPoints[2][0])) > 2)
                    {
                        List<Point> arShapes = new List<Point>();

                        Pen drawPen = dcTool.StylePen;

                        for (Int32 cnt1 = 0; cnt1 < arShapePoints.Count; cnt1++)
                        {
                            arShapes.Add(new Point((Int32)ww.Scale.GetBarPosFromCashValue((decimal)arShapePoints[cnt1][0], null),
                                (Int32)ww.Scale.GetScreenOffsetFromPrice(arShapePoints[cnt1][1])));
                        }

                        DrawPoint(gr, ww, arbPoint[0].X, arbPoint[0].Y);
                        DrawPoint(gr, ww, arbPoint[1].X, arbPoint[1].Y);

                        // A closed curve needs several points, so with four or fewer samples the
                        // preview outline is skipped while the two handles are still drawn.
                        if (arShapes.Count > 4)
                        {
                            // The curve is skipped when the first stored curve point lies at or
                            // beyond ±999999999 on either axis.
                            if ((!(curvePoints[0].X >= 999999999)) && (!(curvePoints[0].Y >= 999999999)) && (!(curvePoints[0].X <= -999999999)) && (!(curvePoints[0].Y <= -999999999)))
                            {
                                gr.DrawClosedCurve(drawPen, arShapes.ToArray());

                                ColoredBackgroundTool arTool = dcTool as ColoredBackgroundTool;
                                if (arTool != null && arTool.Fill)
                                {
                                    Brush Tempbrush = arTool.BackgroundBrush2;
                                    gr.FillClosedCurve(Tempbrush, arShapes.ToArray());
                                }
                            }
                        }
                    }
                }

                // The stored curve is drawn after any preview, whether a preview was shown or not.
                // It needs at least three points and is filled when the tool's Fill flag is set.
                PointF[] fd = curvePoints.ToArray();
                if (fd.Length > 2)
                {
                    if ((!(curvePoints[0].X >= 999999999)) && (!(curvePoints[0].Y >= 999999999)) && (!(curvePoints[0].X <= -999999999)) && (!(curvePoints[0].Y <= -999999999)))
                    {
                        gr.DrawClosedCurve(dcTool.StylePen, fd);
                        ColoredBackgroundTool Etool = dcTool as ColoredBackgroundTool;
                        if (Etool.Fill == true)
                        {
                            gr.FillClosedCurve(Etool.BackgroundBrush2, fd);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failing step only ends this call's
                // ellipse drawing.
                Utils.Log(ex);
            }
        }

        public override void ProcessMoveStart(Int32 x, Int32 y)
        {
            base.ProcessMoveStart(x, y);
            // Move degrees 0 and 1 make the next UpdateAdditionalPoints measure the minor
            // semi-axis again from the current third point and use that fresh value.
            if (moveState.MoveDegree == 0 || moveState.MoveDegree == 1)
            {
                resetLastB = true;
            }
        }

        internal override void UpdateAdditionalPoints(ChartWindow2 ww, Int32 movePointNo, CashSeries cashItemSeries = null)
        {
            try
            {
                // GetArcPoints reads screenPoints, so they are rebuilt first.
                UpdateScreenPointsALL(ww, cashItemSeries, true);

                double[] arb, arc;
                // The minor length is measured again and stored when point 2 or 3 is dragged, on a
                // full rebuild (-1), or right after a move start. Dragging anchor 0 or 1 otherwise
                // places the minor-axis ends from the last stored length, because useLastB is then
                // true.
                bool updateB = movePointNo == 3 || movePointNo == 2 || movePointNo == -1 || resetLastB;
                List<double[]> arShapePoints = GetArcPoints(ww, out arb, out arc, movePointNo, updateB, !resetLastB, cashItemSeries);

                Double[][] ShapePoints = dcTool.ClonePoints();

                // Slot 2, and slot 3 when more than three points are visible, take the recomputed
                // minor-axis ends, which snaps the third handle onto the perpendicular through the
                // centre.
                ShapePoints[2] = arb;

                if (dcTool.VisiblePointsCount > 3)
                    ShapePoints[3] = arc;

                // Samples fill the slots after the visible handles until either the samples or the
                // cloned array run out. Extra samples are dropped and unfilled slots keep their
                // cloned values.
                for (Int32 cnt = 0; cnt < (arShapePoints.Count) && (ShapePoints.Length > dcTool.VisiblePointsCount + cnt); cnt++)
                {
                    ShapePoints[dcTool.VisiblePointsCount + cnt] = arShapePoints[cnt];
                }
                dcTool.dcShapePoints = ShapePoints;
                resetLastB = false;
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }

        }

        /// <summary>
        /// In pixels, p1 is the left anchor, (h, k) is the midpoint, alf is the axis tilt and a is
        /// half the anchor distance. Example: anchors (100,200) and (300,200) with third point
        /// (250,150) give h=200, k=200, alf=0 and a=100. They also give x1=50, y1=50 and bet=π/4,
        /// so b=70.7·sin(π/4)=50. The minor ends, at angle -π/2, land on screen (200,150) and its
        /// reflection (200,250).
        /// </summary>
        List<double[]> GetArcPoints(ChartWindow2 ww, out double[] point2, out double[] point3, Int32 pointNo, bool updateLastB, bool useLastB, CashSeries cashItemSeries = null)
        {
            point2 = new double[2];
            point3 = new double[2];
            var shapePoints = new List<double[]>();
            Point p1 = new Point(screenPoints[0][0], screenPoints[0][1]);
            Point p2 = new Point(screenPoints[1][0], screenPoints[1][1]);
            if (screenPoints[1][0] < screenPoints[0][0])
            {
                p1.X = screenPoints[1][0];
                p1.Y = screenPoints[1][1];
                p2.X = screenPoints[0][0];
                p2.Y = screenPoints[0][1];
            }
            Double SideY = p2.Y - p1.Y;
            Double SideX = p2.X - p1.X;
            // Coincident anchors define no axis, so an empty list is returned and both minor-axis
            // ends stay at (0, 0).
            if (SideY == 0 && SideX == 0)
                return shapePoints;
            Double h = (p2.X + p1.X) / 2;
            Double k = (p2.Y + p1.Y) / 2;
            // A vertical axis (SideX = 0) divides to ±infinity, and Atan of that gives ±π/2.
            Double alf = Math.Atan(SideY / Math.Abs(SideX));
            if (SideX < 0)
            {
                alf = alf + (Math.PI / 2);
            }
            Double a = (Math.Sqrt(Math.Pow(SideX, 2) + Math.Pow(SideY, 2))) / 2;

            Double bet = 0;
            Double b = 0;
            Double x1, y1;
            if (pointNo != 3)
            {
                // y1 is negated because screen Y grows downward. The reference is the third point,
                // or the fourth while pointNo is 3.
                x1 = screenPoints[2][0] - h;
                y1 = k - screenPoints[2][1];
            }
            else
            {
                x1 = screenPoints[3][0] - h;
                y1 = k - screenPoints[3][1];
            }
            if (x1 != 0 || y1 != 0)
            {
                bet = Math.Atan(y1 / Math.Abs(x1));
                // b is the signed perpendicular distance of the reference point from the major
                // axis: its distance from the centre times the sine of its angle against the axis.
                b = (Math.Sqrt(Math.Pow(x1, 2) + Math.Pow(y1, 2))) * Math.Sin(x1 > 0 ? (bet + alf) : (bet - alf));
            }
            else
            {
                b = 0;
            }
            if (dcTool.AdditionalPointsCount != 0)
            {
                // The outline is sampled at steps of 2·3.14 divided by AdditionalPointsCount,
                // giving roughly that many points. Each sample is rotated by alf, offset by the
                // centre and converted to bar index and price.
                Double Step = (2 * 3.14) / (dcTool.AdditionalPointsCount);
                Double alpha = 0;

                while (alpha < (2 * 3.14))
                {
                    Double x = ((a * (Math.Cos(alpha)) * (Math.Cos(alf)) - (b) * (Math.Sin(alpha)) * (Math.Sin(alf))));
                    Double y = (((b) * (Math.Cos(alf)) * (Math.Sin(alpha)) + a * (Math.Cos(alpha)) * (Math.Sin(alf))));
                    // When the series references High or Low, the price goes through the matching
                    // CrossHigh or CrossLow GetValueAtIndex call.
                    if (cashItemSeries != null && cashItemSeries.HighLowSeries.RefType == PriceDisplayMode.High)
                        shapePoints.Add(new double[] { (double)ww.Scale.GetCashItemIndex(x + h), cashItemSeries.HighLowSeries.CrossHigh.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(k + y)) });
                    else if (cashItemSeries != null && cashItemSeries.HighLowSeries.RefType == PriceDisplayMode.Low)
                        shapePoints.Add(new double[] { (double)ww.Scale.GetCashItemIndex(x + h), cashItemSeries.HighLowSeries.CrossLow.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(k + y)) });
                    else
                        shapePoints.Add(new double[] { (double)ww.Scale.GetCashItemIndex(x + h), ww.Scale.GetPriceFromScreenOffset(k + y) });
                    alpha = alpha + Step;
                }
            }
            if (updateLastB)
            {
                // A zero measurement is not stored, so a flat reading keeps the previous minor
                // length.
                if (b != 0)
                {
                    lastBValue = b;
                }
            }
            // With useLastB set, the minor-axis ends come from the stored length, while the
            // sampled outline above always uses this call's b.
            var lb = useLastB ? lastBValue : b;
            var al = -Math.PI / 2;
            var x2 = h + ((a * (Math.Cos(al)) * (Math.Cos(alf)) - (lb) * (Math.Sin(al)) * (Math.Sin(alf))));
            var y2 = k + ((lb) * (Math.Cos(alf)) * (Math.Sin(al)) + a * (Math.Cos(al)) * (Math.Sin(alf)));
            point2[0] = (double)ww.Scale.GetCashItemIndex(x2);
            // The second minor-axis end is the first one reflected through the centre, at (2h −
            // x2, 2k − y2).
            point3[0] = (double)ww.Scale.GetCashItemIndex(x2 + (h - x2) * 2);
            if (cashItemSeries != null && cashItemSeries.HighLowSeries.RefType == PriceDisplayMode.High)
            {
                point2[1] = cashItemSeries.HighLowSeries.CrossHigh.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(y2));
                point3[1] = cashItemSeries.HighLowSeries.CrossHigh.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(y2 + (k - y2) * 2));
            }
            else if (cashItemSeries != null && cashItemSeries.HighLowSeries.RefType == PriceDisplayMode.Low)
            {
                point2[1] = cashItemSeries.HighLowSeries.CrossLow.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(y2));
                point3[1] = cashItemSeries.HighLowSeries.CrossLow.GetValueAtIndex(ww.Scale.GetPriceFromScreenOffset(y2 + (k - y2) * 2));
            }
            else
            {
                point2[1] = ww.Scale.GetPriceFromScreenOffset(y2);
                point3[1] = ww.Scale.GetPriceFromScreenOffset(y2 + (k - y2) * 2);
            }
            return shapePoints;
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
        }

        protected override void DrawSelection(Graphics gr, ChartWindow2 ww)
        {
            // Selection shows all handles and, when a curve exists, traces it again with the
            // selection pen.
            DrawAllPoints(gr, ww);
            if (IsArcDrawn())
            {
                PointF[] C = curvePoints.ToArray();
                gr.DrawClosedCurve(dcTool.SelectionPen, C);
            }
        }

        protected override void DrawGeneratixLines(Graphics gr, ChartWindow2 ww)
        {
            base.DrawGeneratixLines(gr, ww);
            // Adds the major axis, the line between the two anchors, to the base class's
            // construction lines.
            DrawGenLine(gr, ww, screenPoints[0][0], screenPoints[0][1], screenPoints[1][0], screenPoints[1][1], LineStyle.NoFill);
        }
    }
}
