/*
 * Draws full-height vertical lines at bar offsets 1, 2, 3, 5, 8 and onward from the first anchor's
 * bar, up to the window's last bar. DrawZones rebuilds lineSegments on each call, and
 * IsSelectCheck hits only those lines, within HandleRadius.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ChartTools;
using Charting;
using ChartTools2;

namespace App.Drawing
{
	public partial class TimeZonesTool : ChartDrawing
	{
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			for (int i = 0; i < lineSegments.Count; i++)
			{
				int[] segment = lineSegments[i];
				if (DistanceMath.DistanceToSegment(new int[2] { segment[0], segment[1] }, new int[2] { segment[2], segment[3] }, x, y) <= Tool.HandleRadius)
				{
					return true;
				}
			}
			return false;
		}

		public TimeZonesTool(DrawingTool dcTool)
			: base(dcTool)
		{
			lineSegments = new List<int[]>();
		}

		private void DrawZones(Graphics gr, ChartWindow ww, bool highlight)
		{
			lineSegments.Clear();
			FibonacciTimeZoneTool tool = Tool as FibonacciTimeZoneTool;
			Rectangle clientRect = ww.ClientRectangle;
			Pen pen = (highlight ? tool.HoverPen2 : tool.BorderPen);
			int startBar = (int)Math.Round(ww.Mapper.TimeToBar((decimal)Tool.Points[0][0]));
			int offset = 1;
			int previous = 1;
			while (offset + startBar <= ww.LastBar)
			{
				// Bars are counted back from the right edge. With Right 800, LastBar 100, startBar
				// 90, offset 5 and BarWidth 10, lineX = 800 − (100 − 95 + 2) × 10 = 730.
				int lineX = (int)((double)clientRect.Right - (double)(ww.LastBar - (offset + startBar) + 2) * ww.BarWidth);
				if (lineX > clientRect.X && lineX < clientRect.Right)
				{
					int top = clientRect.Y + 2;
					int bottom = clientRect.Bottom - 1;
					if (bottom > top)
					{
						DrawRayLine(gr, ww, lineX, top, lineX, bottom, RayDirection.None, pen, null, highlight, Tool.HandlePen);
						lineSegments.Add(new int[4] { lineX, top, lineX, bottom });
					}
				}
				// Each offset is the sum of the previous two, giving the sequence 1, 2, 3, 5, 8.
				offset += previous;
				previous = offset - previous;
			}
		}

		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			DrawZones(gr, ww, false);
			base.Draw(gr, ww, param);
		}

		protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{
			// Highlighted lines are drawn only while the pointer is over the drawing, and this
			// pass draws no anchor handles.
			if (IsPointerOnDrawing())
			{
				DrawZones(gr, ww, true);
			}
		}

        #region Fields

        protected internal List<int[]> lineSegments;

        #endregion
    }
}
