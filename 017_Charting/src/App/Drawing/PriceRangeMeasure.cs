/*
 * Draws an ABC-style pattern from three screen points. It first forces the points to run left to
 * right. It then derives point 2's Y from the vertical distance between points 0 and 1 and the
 * tool's FirstLevel percent, and computes a fourth point from SecondLevel. Next it draws a segment
 * from point 2 to that fourth point, plus two horizontal level lines through both points that end
 * at LevelEnd, and labels them with formatted prices. Draw and DrawPattern store DrawPoints,
 * LevelEnd and LastParams, which IsSelectCheck and DrawSelection later read, so those two work
 * from the last drawn frame. DrawPattern does nothing unless the tool is an AbcPatternTool, and it
 * discards any exception it hits.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

using App.Drawing;
using ChartTools;
using Charting;
using ChartTools2;
// What the pattern's price labels show.
using PriceLabelMode = ChartTools2.AbcPatternTool.DataFormat;

namespace App.Drawing
{
	public partial class PriceRangeMeasure : ChartDrawing
	{

		public PriceRangeMeasure(DrawingTool tool) : base(tool) 
		{
			// Four empty points exist from the start, so IsSelectCheck can read index 3 before the
			// first draw has filled the array.
			DrawPoints = new Point[4];

			BilletCount = 2;
		}

		/// <summary>
		/// First tests the segment from point 2 to the computed fourth point and the two level
		/// lines, which start at point 1's X. It uses HandleRadius as the tolerance and reads
		/// DrawPoints and LevelEnd from the last draw. It then tests the base segments.
		/// </summary>
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
            if (DistanceMath.DistanceToSegment(new int[2] { DrawPoints[2].X, DrawPoints[2].Y }, new int[2] { DrawPoints[3].X, DrawPoints[3].Y }, x, y) <= Tool.HandleRadius
                || DistanceMath.DistanceToSegment(new int[2] { DrawPoints[1].X, DrawPoints[3].Y }, new int[2] { LevelEnd, DrawPoints[3].Y }, x, y) <= Tool.HandleRadius
                || DistanceMath.DistanceToSegment(new int[2] { DrawPoints[1].X, DrawPoints[2].Y }, new int[2] { LevelEnd, DrawPoints[2].Y }, x, y) <= Tool.HandleRadius)
            {
                return true;
            }

			// Tests consecutive pairs (0–1, then 1–2 for three points); the loop stops one short
			// of BasePointsCount, so no segment joins the last point back to point 0.
			for(int i=0;i<Tool.BasePointsCount-1;i++)
			{
				int j = i + 1 < Tool.BasePointsCount ? i + 1 : 0;
				if(DistanceMath.DistanceToSegment(new int[2] { ScreenPoints[i][0], ScreenPoints[i][1] }, new int[2] { ScreenPoints[j][0], ScreenPoints[j][1] }, x, y) <= Tool.HandleRadius)
					return true;
			}
			return false;
		}


		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			// Saved so that DrawSelection, which receives no DrawParams, can redraw the pattern
			// highlighted.
			LastParams = param;
			DrawPattern(gr, ww, param, false);
			base.Draw(gr, ww, param);
		}


		void DrawPattern(Graphics gr, ChartWindow ww, DrawParams param, bool highlight)
		{
            try
            {
                AbcPatternTool t = Tool as AbcPatternTool;
                if (t == null)
                    return;

                // One slot longer than ScreenPoints; the extra last slot holds the computed fourth
                // point.
                DrawPoints = new Point[ScreenPoints.Length + 1];
                for (int i = 0; i < ScreenPoints.Length; i++)
                {
                    DrawPoints[i] = new Point(ScreenPoints[i][0], ScreenPoints[i][1]);
                }


                // Align X
                if (DrawPoints[1].X < DrawPoints[0].X)
                {
                    // If point 1 lies left of point 0, points 1 and 2 both snap 10 pixels right of
                    // point 0, for example x0 = 100 and x1 = 80 give x1 = x2 = 110. Writing the
                    // values back to ScreenPoints keeps the change past this frame.
                    DrawPoints[1].X = DrawPoints[0].X + 10;
                    DrawPoints[2].X = DrawPoints[0].X + 10;

                    ScreenPoints[1][0] = DrawPoints[1].X;
                    ScreenPoints[2][0] = DrawPoints[2].X;
                }
                // Point 2 is then kept right of point 1 in the same way, 10 pixels past it.
                if (DrawPoints[2].X < DrawPoints[1].X)
                {
                    DrawPoints[2].X = DrawPoints[1].X + 10;
                    ScreenPoints[2][0] = DrawPoints[2].X;
                }

                // When points 1 and 2 coincide, nothing is drawn this pass. Each data point is
                // rebuilt from its screen point: X comes from PixelToTime, and Y from
                // ww.Converter.PriceToPixel, passed through the log or relative scale's FromScale
                // in those modes.
                if (ScreenPoints[2][0] == ScreenPoints[1][0] && ScreenPoints[2][1] == ScreenPoints[1][1])
                {
                    // Change coordinates
                    Tool.DataPoints[0][0] = (double)ww.Converter.PixelToTime(ScreenPoints[0][0]);
                    Tool.DataPoints[1][0] = (double)ww.Converter.PixelToTime(ScreenPoints[1][0]);
                    Tool.DataPoints[2][0] = (double)ww.Converter.PixelToTime(ScreenPoints[2][0]);

                    switch (param.Chart.PriceScale.ScaleType)
                    {
                        case DataMode.Normal:
                            // Synchronize normal coords with array
                            Tool.DataPoints[0][1] = ww.Converter.PriceToPixel(ScreenPoints[0][1]);
                            Tool.DataPoints[1][1] = ww.Converter.PriceToPixel(ScreenPoints[1][1]);
                            Tool.DataPoints[2][1] = ww.Converter.PriceToPixel(ScreenPoints[2][1]);
                            break;
                        case DataMode.Logarithmic:
                            // Synchronize normal coords with array
                            Tool.DataPoints[0][1] = param.SeriesRenderer.Series.Scales.LogScale.FromScale(ww.Converter.PriceToPixel(ScreenPoints[0][1]));
                            Tool.DataPoints[1][1] = param.SeriesRenderer.Series.Scales.LogScale.FromScale(ww.Converter.PriceToPixel(ScreenPoints[1][1]));
                            Tool.DataPoints[2][1] = param.SeriesRenderer.Series.Scales.LogScale.FromScale(ww.Converter.PriceToPixel(ScreenPoints[2][1]));
                            break;
                        case DataMode.Percent:
                            Tool.DataPoints[0][1] = param.SeriesRenderer.Series.Scales.RelativeScale.FromScale(ww.Converter.PriceToPixel(ScreenPoints[0][1]));
                            Tool.DataPoints[1][1] = param.SeriesRenderer.Series.Scales.RelativeScale.FromScale(ww.Converter.PriceToPixel(ScreenPoints[1][1]));
                            Tool.DataPoints[2][1] = param.SeriesRenderer.Series.Scales.RelativeScale.FromScale(ww.Converter.PriceToPixel(ScreenPoints[2][1]));
                            break;
                    }

                    // Rebuilds the screen points from the rewritten data points; the early return
                    // leaves this frame undrawn.
                    UpdateScreenPointsALL(ww, param.Chart.CurrentSeries, false);
                    return;
                }

                // Vertical pixel distance between points 0 and 1; both level percents scale from
                // it.
                double height = Math.Abs(DrawPoints[0].Y - DrawPoints[1].Y);
                double secondY = 0, thirdY = 0;



                // Point 0 is above point 1 on screen. Example: y0 = 100, y1 = 200 and FirstLevel
                // 50 give y2 = 150, and SecondLevel 100 gives thirdY = 200. With x0 = 100, x1 =
                // 150 and x2 = 160, k = 100 / 50 = 2, so the X value held in secondY is 160 + 50 /
                // 2 = 185, and the fourth point is (185,200).
                if (DrawPoints[0].Y < DrawPoints[1].Y)
                {
                    // Set y2 = max( y1, y0 ) - height*(k1/100)
                    DrawPoints[2].Y = (int)(((DrawPoints[0].Y > DrawPoints[1].Y) ? DrawPoints[0].Y : DrawPoints[1].Y) - (height) * (t.FirstLevel / 100.0));

                    // Set y3=y0 + height*(k2/100)
                    thirdY = DrawPoints[0].Y + height * (t.SecondLevel / 100.0);

                    double k = (double)(DrawPoints[1].Y - DrawPoints[0].Y) / (thirdY - DrawPoints[2].Y);
                    secondY = DrawPoints[2].X - (DrawPoints[0].X - DrawPoints[1].X) / (k);
                }
                else
                {
                    // Set y2 = min( y1, y0 ) + height*(k1/100)
                    DrawPoints[2].Y = (int)(((DrawPoints[0].Y < DrawPoints[1].Y) ? DrawPoints[0].Y : DrawPoints[1].Y) + (height) * (t.FirstLevel / 100.0));
                    // Set y3=y0 - height*(k2/100)
                    thirdY = DrawPoints[0].Y - height * (t.SecondLevel / 100.0);

                    // Mirror of the branch above, for point 0 at or below point 1. When height is
                    // 0, both the numerator and denominator of k are 0, which is why the fourth
                    // point is chosen separately below.
                    double k = (double)(DrawPoints[1].Y - DrawPoints[0].Y) / (thirdY - DrawPoints[2].Y);
                    secondY = DrawPoints[2].X - (DrawPoints[0].X - DrawPoints[1].X) / (k);
                }

                // Point 2's handle is moved to the computed level, so it always follows FirstLevel
                // instead of the user's Y.
                ScreenPoints[2][1] = DrawPoints[2].Y;

                if (height == 0)
                {
                    // With zero height, the secondY and thirdY results are not usable, so the
                    // fourth point is placed on point 2.
                    DrawPoints[ScreenPoints.Length] = new Point(DrawPoints[2].X, DrawPoints[2].Y);
                }
                else
                {
                    DrawPoints[ScreenPoints.Length] = new Point((int)secondY, (int)thirdY);
                }

                // Draw base rectangle
                DrawRayLine(gr, ww, DrawPoints[2].X, DrawPoints[2].Y, DrawPoints[3].X, DrawPoints[3].Y, RayDirection.None, Tool.BorderPen, null, highlight, Tool.HandlePen);

                // Draw level line
                var width = Math.Abs(DrawPoints[3].X - DrawPoints[0].X);
                // The level lines extend to twice the horizontal span from point 0 to the fourth
                // point, clamped to the window's right edge. For example, x0 = 100 and x3 = 185
                // give 100 + 170 = 270.
                LevelEnd = Math.Min((width * 2) + DrawPoints[0].X, ww.ClientRectangle.Right);

                // Both level lines start at point 1's X, not point 0's; IsSelectCheck tests these
                // same spans.
                DrawRayLine(gr, ww, DrawPoints[1].X, DrawPoints[2].Y, LevelEnd, DrawPoints[2].Y, RayDirection.None, Tool.BorderPen, null, highlight, Tool.HandlePen);
                DrawRayLine(gr, ww, DrawPoints[1].X, DrawPoints[3].Y, LevelEnd, DrawPoints[3].Y, RayDirection.None, Tool.BorderPen, null, highlight, Tool.HandlePen);



                // Calculating price for text
                double price1 = 0;
                // In the main window, Normal and Logarithmic scales both convert the Y directly
                // with the converter, and only Percent also goes through RelativeScale.FromScale.
                // Other windows always use the converter alone.
                double price2 = 0;
                if (ww.IsMainWindow)
                {
                    switch (param.Chart.PriceScale.ScaleType)
                    {
                        case DataMode.Normal:
                            price1 = ww.Converter.PriceToPixel(DrawPoints[2].Y);
                            price2 = ww.Converter.PriceToPixel(DrawPoints[3].Y);
                            break;
                        case DataMode.Logarithmic:
                            price1 = ww.Converter.PriceToPixel(DrawPoints[2].Y);
                            price2 = ww.Converter.PriceToPixel(DrawPoints[3].Y);
                            break;
                        case DataMode.Percent:
                            price1 = param.SeriesRenderer.Series.Scales.RelativeScale.FromScale(ww.Converter.PriceToPixel(DrawPoints[2].Y));
                            price2 = param.SeriesRenderer.Series.Scales.RelativeScale.FromScale(ww.Converter.PriceToPixel(DrawPoints[3].Y));
                            break;
                    }
                }
                else
                {
                    price1 = ww.Converter.PriceToPixel(DrawPoints[2].Y);
                    price2 = ww.Converter.PriceToPixel(DrawPoints[3].Y);
                }

                // If PriceLocation matches none of the cases below, both labels stay at the
                // origin.
                Point position1 = Point.Empty;
                Point position2 = Point.Empty;

                // Formatting price
                string price1_text = UserSession.Current.formatPrice(t.Instrument, price1); // отображаемый текст
                string price2_text = UserSession.Current.formatPrice(t.Instrument, price2); // отображаемый текст

                // Calculating price coordinates
                SizeF size1 = gr.MeasureString(price1_text, t.Font);
                SizeF size2 = gr.MeasureString(price2_text, t.Font);

                switch (t.PriceLocation)
                {
                    case LabelLocation.Left:
                    case LabelLocation.LeftInside:
                        // The label's right edge ends 14 pixels left of point 1, 3 pixels above
                        // its level. Under LeftInside, a label that would start left of the window
                        // is pinned 3 pixels inside and keeps that Y. Otherwise it moves down by
                        // half its height plus 2. For example, a 60-pixel label with x1 = 50 would
                        // start at -24, so LeftInside pins it.
                        position1 = new Point(DrawPoints[1].X - (int)size1.Width - 14, DrawPoints[2].Y - 3);
                        position2 = new Point(DrawPoints[1].X - (int)size2.Width - 14, DrawPoints[3].Y - 3);

                        if (position1.X < ww.ClientRectangle.Left && t.PriceLocation == LabelLocation.LeftInside)
                            position1.X = ww.ClientRectangle.Left + 3;
                        else
                            position1.Y += (int)(size1.Height / 2.0f + 2);

                        if (position2.X < ww.ClientRectangle.Left && t.PriceLocation == LabelLocation.LeftInside)
                            position2.X = ww.ClientRectangle.Left + 3;
                        else
                            position2.Y += (int)(size2.Height / 2.0f + 2);

                        // A negative LevelEnd means the lines end left of the window; both labels
                        // are then drawn with empty text.
                        if (LevelEnd < 0)
                        {
                            price1_text = price2_text = string.Empty;
                        }

                        break;



                    case LabelLocation.Right:
                    case LabelLocation.RightInside:
                        // The labels start 6 pixels past LevelEnd. Under RightInside, a label
                        // whose width plus 5 would pass the client width is pulled back so it ends
                        // 7 pixels inside.
                        position1 = new Point(LevelEnd + 6, DrawPoints[2].Y - 3);
                        position2 = new Point(LevelEnd + 6, DrawPoints[3].Y - 3);

                        if (position1.X + size1.Width + 5 > ww.ClientRectangle.Width && t.PriceLocation == LabelLocation.RightInside)
                            position1.X = (int)(ww.ClientRectangle.Width - size1.Width - 7);
                        else
                            position1.Y += (int)(size1.Height / 2.0f + 2);

                        if (position2.X + size2.Width + 5 > ww.ClientRectangle.Width && t.PriceLocation == LabelLocation.RightInside)
                            position2.X = (int)(ww.ClientRectangle.Width - size2.Width - 7);
                        else
                            position2.Y += (int)(size2.Height / 2.0f + 2);

                        // If point 1 is past the window's right edge, the level lines are off
                        // screen, so both labels are drawn with empty text.
                        if (DrawPoints[1].X > ww.ClientRectangle.Width)
                        {
                            price1_text = price2_text = String.Empty;
                        }

                        break;


                }

                // With labels off, LabelRects keep whatever they held from an earlier draw.
                if (t.PriceMode != PriceLabelMode.None)
                {
                    LabelRects[0] = DrawLabel(gr, ww, position1.X, position1.Y, price1_text, t.Font, t.ForeColor);
                    LabelRects[1] = DrawLabel(gr, ww, position2.X, position2.Y, price2_text, t.Font, t.ForeColor);
                }

            }
            catch (Exception e)
            {

            }
		}

        /// <summary>
        /// Keeps point 0 left of point 1 while dragging. Point 0 pushed past x1 lands 10 pixels
        /// left of it, and point 1 dragged before x0 lands 10 pixels right of it. Point 2 is not
        /// constrained here; DrawPattern enforces its order.
        /// </summary>
        protected override void MoveScreenPoints(ChartWindow ww, int pointNo, double newX, double newY, ChartSeries2 cashItemSeries = null, bool callFireUpdate = true, bool callUpdateAdditionalPoints = true)
        {
            // Ensure that it will be fired
            if (pointNo == 0 && newX > ScreenPoints[1][0])
            {
                newX = ScreenPoints[1][0] - 10;
            }
            else if (pointNo == 1 && newX < ScreenPoints[0][0])
            {
                newX = ScreenPoints[0][0] + 10;
            }

            base.MoveScreenPoints(ww, pointNo, newX, newY, cashItemSeries, callFireUpdate, callUpdateAdditionalPoints);

        }


        /// <summary>
        /// Redraws with the DrawParams stored by the last Draw. Any exception, including one from
        /// drawing the handles, is discarded.
        /// </summary>
        protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{		
            try
            {
                if (IsPointerOnDrawing())
                {
                    DrawPattern(gr, ww, LastParams, true);
                }
                DrawAllPoints(gr, ww);
            }
            catch
            {
            }
			
		}

        protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
        {
            if (Tool == null)
                return;

            // Construction lines are drawn only when the three points already run left to right,
            // the same order DrawPattern enforces.
            if (ScreenPoints[1][0] >= ScreenPoints[0][0] && ScreenPoints[2][0] >= ScreenPoints[1][0])
            {
                for (int i = 0; i < Tool.BasePointsCount - 1; i++)
                {
                    int j = i + 1 < Tool.BasePointsCount ? i + 1 : 0;

                    DrawLineWithRay(gr, ww, ScreenPoints[i][0], ScreenPoints[i][1], ScreenPoints[j][0], ScreenPoints[j][1], RayDirection.None);
                }
            }
        }

        #region Fields

        /// <summary>
        /// Screen copies of the base points plus the computed fourth point, rebuilt by every
        /// DrawPattern pass.
        /// </summary>
        public Point[] DrawPoints { get; set; }
        public DrawParams LastParams { get; set; }
        /// <summary>
        /// Right-end X of both level lines, also used by IsSelectCheck and by the label placement.
        /// </summary>
        public int LevelEnd { get; set; }
        /// <summary>The two price labels' rectangles, as last drawn.</summary>
        public Rectangle[] LabelRects { get; } = new Rectangle[2];

        #endregion
    }
}
