/*
 * Draws the arc tool as a ray through the first two screen points, plus a second ray parallel to
 * it through the third point, then lets the inherited circle drawing render on top. DrawLines
 * works out the parallel's ends and stores them in parallelStart and parallelEnd. IsSelectCheck
 * reuses those fields, so hit testing matches the geometry of the most recent draw.
 */
using System;
using System.Drawing;
using ChartTools;
using Charting;

namespace App.Drawing
{
	public partial class ArcTool : CircleTool
	{
		public ArcTool(DrawingTool tool)
			: base(tool)
		{
		}
		
		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			DrawLines(gr, ww, false);
			base.Draw(gr, ww, param);
		}
		
		/// <summary>
		/// Finds F, the foot of the perpendicular from P2 onto line P0–P1: num10 is the distance
		/// P0→F by the law of cosines, and num12/num13 give P0 + (num10/num9)(P1 − P0). Example:
		/// P0=(0,0), P1=(10,0), P2=(5,4) gives num10=5, F=(5,0) and a parallel from (0,4) to
		/// (10,4). P0 and P1 must differ, because num9 is a divisor.
		/// </summary>
		private void DrawLines(Graphics gr, ChartWindow ww, bool highlight)
		{
			double num = (double)ScreenPoints[0][0];
			double num2 = (double)ScreenPoints[0][1];
			double num3 = (double)ScreenPoints[1][0];
			double num4 = (double)ScreenPoints[1][1];
			double num5 = (double)ScreenPoints[2][0];
			double num6 = (double)ScreenPoints[2][1];
			ChartDrawing.DrawRayLine(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[1][0], ScreenPoints[1][1], Tool.RayMode, Tool.BorderPen, Tool.SelectionPen, highlight, Tool.HandlePen);
			double num7 = Math.Sqrt((num6 - num2) * (num6 - num2) + (num5 - num) * (num5 - num));
			double num8 = Math.Sqrt((num6 - num4) * (num6 - num4) + (num5 - num3) * (num5 - num3));
			double num9 = Math.Sqrt((num2 - num4) * (num2 - num4) + (num - num3) * (num - num3));
			double num10 = (num9 * num9 + num7 * num7 - num8 * num8) / (2.0 * num9);
			double num11 = num9 - num10;
			double num12 = (num10 * num3 + num11 * num) / (num10 + num11);
			double num13 = (num10 * num4 + num11 * num2) / (num10 + num11);
			
			// When P2 lies on the first line within 1e-6 there is no separate parallel, and both
			// ends become Empty so IsSelectCheck skips it.
			if (Math.Abs(num12 - num5) > 1E-06 || Math.Abs(num13 - num6) > 1E-06)
			{
				double num14 = num - (num12 - num5);
				double num15 = num2 - (num13 - num6);
				double num16 = Math.Sqrt((num14 - num) * (num14 - num) + (num15 - num2) * (num15 - num2));
				// With num10 at zero, the weighted mix collapses to P0, and num19/num20 collapse
				// to P1 (num20 is NaN for a vertical line and then falls back to P1's Y).
				// Subtracting num22/num21 adds the offset P2 − F to both ends.
				num10 = 0.0;
				num11 = num16 - num10;
				double num17 = (num10 * num14 + num11 * num) / (num10 + num11);
				double num18 = (num10 * num15 + num11 * num2) / (num10 + num11);
				double num19 = num17 + (num3 - num);
				double num20 = num18 + (num19 - num17) * (num4 - num2) / (num3 - num);
				double num21 = num2 - num15;
				double num22 = num - num14;
				
				if (double.IsNaN(num20) || num20 < (double)ww.ClientRectangle.Top)
				{
					num20 = (double)num4;
				}
				
				parallelStart = new System.Drawing.Point((int)(num17 - num22), (int)(num18 - num21));
				parallelEnd = new System.Drawing.Point((int)(num19 - num22), (int)(num20 - num21));
				ChartDrawing.DrawRayLine(gr, ww, parallelStart.X, parallelStart.Y, parallelEnd.X, parallelEnd.Y, Tool.RayMode, Tool.BorderPen, Tool.SelectionPen, highlight, Tool.HandlePen);
			}
			else
			{
				parallelStart = System.Drawing.Point.Empty;
				parallelEnd = System.Drawing.Point.Empty;
			}
		}
		
		public override void UpdateScreenPoints(ChartWindow ww, ChartSeries2 cashItemSeries = null)
		{
			base.UpdateScreenPoints(ww, cashItemSeries);
			
			if (Tool.NeedsUpdate)
			{
				Tool.NeedsUpdate = false;
				UpdateAdditionalPoints(ww, -1, null);
			}
		}
		
		protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{
			if (IsPointerOnDrawing())
			{
				DrawLines(gr, ww, true);
			}
			
			DrawAllPoints(gr, ww);
		}
		
		/// <summary>
		/// Returns the first of the three handles that lies within 8 pixels on both axes, or -1 if
		/// none does.
		/// </summary>
		protected override int FindSelectedPoint(int x, int y)
		{
			for (int i = 0; i < 3; i++)
			{
				int[] array = ScreenPoints[i];
				
				if (array[0] - x < 9 && array[0] - x > -9 && array[1] - y < 9 && array[1] - y > -9)
				{
					return i;
				}
			}
			return -1;
		}
		
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			
			if (IsPointNearSegment(new Point(ScreenPoints[0][0], ScreenPoints[0][1]), new Point(ScreenPoints[1][0], ScreenPoints[1][1]), screenRect, x, y) || (parallelStart != parallelEnd && IsPointNearSegment(parallelStart, parallelEnd, screenRect, x, y)))
			{
				return true;
			}
			
			return false;
		}
		
		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
		}

        #region Fields the code above uses

        protected internal Point parallelEnd;
        protected internal Point parallelStart;

        #endregion
    }
}
