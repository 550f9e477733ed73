/*
 * Draws a channel of parallel lines defined by three anchor points. The first two anchors give the
 * direction of the lines, and the third sets their spacing, measured perpendicular to that
 * direction. On every paint, DrawLevels computes each level's segment, stores its screen endpoints
 * in the level's ExtraValues and draws it. It also places a rotated caption, whose rectangle goes
 * into BilletRects and whose pivot goes into billetAnchors. IsSelectCheck and BilletIsSelectCheck
 * hit-test against these stored values, so they reflect the last painted frame.
 * AdjustBilletToBorder moves an edge-pinned caption to where its level line crosses an inset
 * window border.
 */
using System;
using System.Drawing;
using System.Linq;
using ChartTools;
using Charting;
using ChartTools2;
using FibonacciLevel = global::Charting.FibonacciLevel;
using LevelStyle = ChartTools2.FibonacciToolBase.LevelStyle;

namespace App.Drawing
{
	public partial class AngleTool : ChartDrawing
	{
		/// <summary>
		/// Tests each level segment saved by the last DrawLevels, then the side from the first
		/// anchor to the third, and only then defers to the base check.
		/// </summary>
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			FibonacciLevel[] levels = (Tool as FibonacciPhiChannelTool).Levels;
			foreach (FibonacciLevel level in levels)
			{
				if (IsPointNearSegment(new Point(level.ExtraValues[0], level.ExtraValues[1]), new Point(level.ExtraValues[2], level.ExtraValues[3]), screenRect, x, y))
				{
					return true;
				}
			}
			if (IsPointNearSegment(new Point(ScreenPoints[0][0], ScreenPoints[0][1]), new Point(ScreenPoints[2][0], ScreenPoints[2][1]), screenRect, x, y))
			{
				return true;
			}
			return base.IsSelectCheck(x, y, screenRect);
		}

		/// <summary>
		/// Sizes the caption pivots and BilletCount to the level count at construction; DrawLevels
		/// reallocates billetAnchors if the count changes later.
		/// </summary>
		public AngleTool(DrawingTool dcTool)
			: base(dcTool)
		{
			billetAnchors = new Point[(Tool as FibonacciPhiChannelTool).Levels.Length];
			BilletCount = (Tool as FibonacciPhiChannelTool).Levels.Length;
			angle = 0.0;
		}

		private void DrawLevels(Graphics gr, ChartWindow ww, bool highlight)
		{
			FibonacciPhiChannelTool tool = Tool as FibonacciPhiChannelTool;
			FibonacciLevel[] levels = tool.Levels;
			if (billetAnchors.Length != levels.Length)
			{
				billetAnchors = new Point[levels.Length];
			}
			double x1 = ScreenPoints[0][0];
			double y1 = ScreenPoints[0][1];
			double x2 = ScreenPoints[1][0];
			double y2 = ScreenPoints[1][1];
			double x3 = ScreenPoints[2][0];
			double y3 = ScreenPoints[2][1];
			if (x1 < x2)
			{
				horizontalSide = HorizontalSide.Left;
			}
			else
			{
				horizontalSide = HorizontalSide.Right;
			}
			if (y1 > y3)
			{
				verticalSide = VerticalSide.Up;
			}
			else
			{
				verticalSide = VerticalSide.Down;
			}
			// Angle of the base line in degrees. Acos of |dx| over its length gives 0 to 90, which
			// is negated unless the second point lies below the first (y1 < y2). For (0,0) to
			// (100,100) this is 45; for (0,100) to (100,0) it is -45.
			angle = Math.Acos(Math.Abs((x2 - x1) / Math.Sqrt(Math.Pow(x2 - x1, 2.0) + Math.Pow(y2 - y1, 2.0)))) * 180.0 / Math.PI * (double)((y1 < y2) ? 1 : (-1));
			double side13 = Math.Sqrt((y3 - y1) * (y3 - y1) + (x3 - x1) * (x3 - x1));
			double side23 = Math.Sqrt((y3 - y2) * (y3 - y2) + (x3 - x2) * (x3 - x2));
			double side12 = Math.Sqrt((y1 - y2) * (y1 - y2) + (x1 - x2) * (x1 - x2));
			// By the law of cosines, part1 is the length of the first-to-third side projected onto
			// the base line. Because part1 + part2 equals side12, foot is the point on the base
			// line where the perpendicular from the third point lands.
			double part1 = (side12 * side12 + side13 * side13 - side23 * side23) / (2.0 * side12);
			double part2 = side12 - part1;
			double footX = (part1 * x2 + part2 * x1) / (part1 + part2);
			double footY = (part1 * y2 + part2 * y1) / (part1 + part2);
			// base is the first point moved by the vector from foot to the third point, so the
			// line through base parallel to the base line passes through the third point, and
			// height is the perpendicular distance. Example: points (0,0), (100,0) and (50,20)
			// give part1 50, foot (50,0), base (0,20) and height 20.
			double baseX = x1 - (footX - x3);
			double baseY = y1 - (footY - y3);
			// When the third point lies on the base line (within 1E-06) there is no spacing, so no
			// level is drawn and no ExtraValues or caption is updated.
			if (Math.Abs(footX - x3) > 1E-06 || Math.Abs(footY - y3) > 1E-06)
			{
				double height = Math.Sqrt((baseX - x1) * (baseX - x1) + (baseY - y1) * (baseY - y1));
				for (int i = 0; i < levels.Length; i++)
				{
					LevelStyle style = tool.GetLevelStyle(highlight, levels, i);
					// part1 + part2 always equals height, so start is the point a fraction Level
					// of the way from the first point to base. end covers the base line's
					// horizontal span, continuing along its slope.
					part1 = height * levels[i].Level;
					part2 = height - part1;
					double startX = 0.0;
					if (part1 + part2 != 0.0)
					{
						startX = (part1 * baseX + part2 * x1) / (part1 + part2);
					}
					double startY = 0.0;
					if (part1 + part2 != 0.0)
					{
						startY = (part1 * baseY + part2 * y1) / (part1 + part2);
					}
					double endX = startX + (x2 - x1);
					double endY = 0.0;
					// A vertical base line takes the Y delta directly, which avoids dividing by zero.
					if (x2 - x1 != 0.0)
					{
						endY = startY + (endX - startX) * (y2 - y1) / (x2 - x1);
					}
					else
					{
						endY = startY + (y2 - y1);
					}
					// Subtracting offset (first point minus base) moves every level one more
					// height outward, so level L is drawn at (L + 1) heights from the base line.
					// Level 0 passes through the third point, and in the example above level 0.5
					// runs from (0,30) to (100,30).
					double offsetY = y1 - baseY;
					double offsetX = x1 - baseX;
					// These truncated endpoints are what IsSelectCheck measures the pointer
					// against.
					levels[i].ExtraValues = new int[4]
					{
						(int)(startX - offsetX),
						(int)(startY - offsetY),
						(int)(endX - offsetX),
						(int)(endY - offsetY)
					};
					DrawRayLine(gr, ww, startX - offsetX, startY - offsetY, endX - offsetX, endY - offsetY, tool.Ray, style.LinePen, Tool.SelectionPen, highlight, Tool.HandlePen);
					// Only Percent mode produces text; any other mode measures and draws an empty
					// string.
					string text = ((tool.LevelLabelMode == LabelMode.Percent) ? FormatFibonacciLevel(levels[i].Level, Tool.Points, Tool.Instrument) : string.Empty);
					SizeF textSize = gr.MeasureString(text, style.CaptionFont);
					Point point = Point.Empty;
					PointF intersection = PointF.Empty;
					Point lineStart = new Point((int)(startX - offsetX), (int)(startY - offsetY));
					Point lineEnd = new Point((int)(endX - offsetX), (int)(endY - offsetY));
					// Four candidate caption origins: beside or above the line start, offset left
					// by the text width, and beside or above the line end.
					Point leftSide = new Point(lineStart.X - (int)textSize.Width - 14, lineStart.Y - (int)(textSize.Height / 2f + 2f));
					Point leftAbove = new Point(lineStart.X - (int)textSize.Width - 5, lineStart.Y - (int)textSize.Height - 6);
					Point rightSide = new Point(lineEnd.X + 5, lineEnd.Y - (int)textSize.Height / 2 - 2);
					Point rightAbove = new Point(lineEnd.X + 5, lineEnd.Y - (int)textSize.Height - 6);
					Point anchor;
					switch (Tool.BilletLocation)
					{
					case LabelLocation.Left:
					case LabelLocation.LeftEdge:
					{
						// When the ray extends toward the left, the caption takes the position
						// above the line instead of beside it.
						if (tool.Ray == RayDirection.Left || tool.Ray == RayDirection.Both)
						{
							point = ((horizontalSide != HorizontalSide.Left) ? rightAbove : leftAbove);
						}
						else
						{
							point = ((horizontalSide != HorizontalSide.Left) ? rightSide : leftSide);
						}
						// The pivot is the line end on the caption's side: the start when x1 < x2
						// (horizontalSide Left), otherwise the end.
						anchor = ((horizontalSide == HorizontalSide.Left) ? lineStart : lineEnd);
						billetAnchors[i] = anchor;
						if (tool.BilletLocation == LabelLocation.LeftEdge)
						{
							// Y is made relative to the client area for the border test, using the
							// caption rectangle from the previous frame. The returned crossing is
							// shifted back to window coordinates before it becomes the pivot.
							point = AdjustBilletToBorder(point, new Point((int)(startX - offsetX), (int)(startY - offsetY) - ww.ClientRectangle.Y), new Point((int)(endX - offsetX), (int)(endY - offsetY) - ww.ClientRectangle.Y), BilletRects[i], ww.ClientRectangle, Tool.BilletLocation, angle, out intersection);
							if (intersection != PointF.Empty)
							{
								intersection.Y += ww.ClientRectangle.Y;
								billetAnchors[i] = Point.Round(intersection);
							}
						}
						// verticalSide is Up exactly when y1 > y3. So for horizontalSide Right
						// with no border crossing, exactly one of these two shifts applies, moving
						// the caption left by its width plus 10.
						if (horizontalSide == HorizontalSide.Right && verticalSide == VerticalSide.Down && intersection == PointF.Empty)
						{
							point.X -= BilletRects[i].Width + 10;
						}
						if (horizontalSide == HorizontalSide.Right && y1 > y3 && intersection == PointF.Empty)
						{
							point.X -= BilletRects[i].Width + 10;
						}
						// Stores the rotated caption's rectangle for hit-testing and for the next
						// frame's border test.
						BilletRects[i] = DrawRotatedText(gr, text, style.CaptionFont, point, (int)angle, billetAnchors[i]);
						break;
					}
					case LabelLocation.Right:
					case LabelLocation.RightEdge:
						// Mirror of the left case: captions go above the line when the ray extends
						// right, the pivot is the opposite line end, and for horizontalSide Right
						// the net shift is one caption width plus 10 to the right.
						if (tool.Ray == RayDirection.Right || tool.Ray == RayDirection.Both)
						{
							point = ((horizontalSide != HorizontalSide.Left) ? leftAbove : rightAbove);
						}
						else
						{
							point = ((horizontalSide != HorizontalSide.Left) ? leftSide : rightSide);
						}
						anchor = ((horizontalSide == HorizontalSide.Left) ? lineEnd : lineStart);
						billetAnchors[i] = anchor;
						if (tool.BilletLocation == LabelLocation.RightEdge)
						{
							point = AdjustBilletToBorder(point, new Point((int)(startX - offsetX), (int)(startY - offsetY) - ww.ClientRectangle.Y), new Point((int)(endX - offsetX), (int)(endY - offsetY) - ww.ClientRectangle.Y), BilletRects[i], ww.ClientRectangle, Tool.BilletLocation, angle, out intersection);
							if (intersection != PointF.Empty)
							{
								intersection.Y += ww.ClientRectangle.Y;
								billetAnchors[i] = Point.Round(intersection);
							}
						}
						if (horizontalSide == HorizontalSide.Right && y1 > y3 && intersection == PointF.Empty)
						{
							point.X += BilletRects[i].Width + 10;
						}
						if (horizontalSide == HorizontalSide.Right && verticalSide == VerticalSide.Down && intersection == PointF.Empty)
						{
							point.X += BilletRects[i].Width + 10;
						}
						BilletRects[i] = DrawRotatedText(gr, text, style.CaptionFont, point, (int)angle, billetAnchors[i]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the caption origin moved onto the level segment's crossing with a window border
		/// inset by the caption size, and reports that crossing, or Point.Empty when none applies.
		/// The tests run left, right, top, then bottom, and a later match overwrites an earlier
		/// one; the top and bottom tests read billetCoords as already moved. The left and right
		/// borders count only for the matching edge mode, and only when the previous caption
		/// rectangle reached past that edge. The segment ends are client-relative in Y.
		/// </summary>
		protected Point AdjustBilletToBorder(Point billetCoords, Point left, Point right, Rectangle billetrect, Rectangle clientRect, LabelLocation billetLocation, double alfa, out PointF out_intersectionPoint)
		{
			PointF leftBorderTop = new PointF((float)(clientRect.Left + billetrect.Width), 0f);
			PointF leftBorderBottom = new PointF((float)(clientRect.Left + billetrect.Width), clientRect.Height);
			PointF topBorderLeft = new PointF(0f, billetrect.Width);
			PointF topBorderRight = new PointF(clientRect.Width, billetrect.Width);
			PointF bottomBorderLeft = new PointF(0f, clientRect.Height - billetrect.Width);
			PointF bottomBorderRight = new PointF(clientRect.Width, clientRect.Height - billetrect.Width);
			PointF rightBorderTop = new PointF(clientRect.Width - billetrect.Width, 0f);
			PointF rightBorderBottom = new PointF(clientRect.Width - billetrect.Width, clientRect.Height);
			PointF intersection = default(PointF);
			out_intersectionPoint = Point.Empty;
			if (DistanceMath.TryGetIntersection(leftBorderTop, leftBorderBottom, left, right, out intersection) && billetLocation == LabelLocation.LeftEdge && billetrect.Left <= clientRect.Left)
			{
				out_intersectionPoint = intersection;
				billetCoords = Point.Round(intersection);
				billetCoords.X -= billetrect.Width;
				billetCoords.Y = (int)intersection.Y - billetrect.Height;
			}
			if (DistanceMath.TryGetIntersection(rightBorderTop, rightBorderBottom, left, right, out intersection) && billetLocation == LabelLocation.RightEdge && billetrect.Right >= clientRect.Right)
			{
				out_intersectionPoint = intersection;
				billetCoords = Point.Round(intersection);
				billetCoords.Y -= billetrect.Height;
			}
			if (DistanceMath.TryGetIntersection(topBorderLeft, topBorderRight, left, right, out intersection) && billetCoords.Y - billetrect.Height <= clientRect.Top)
			{
				out_intersectionPoint = intersection;
				billetCoords = Point.Round(intersection);
				billetCoords.Y -= billetrect.Height;
				if (billetLocation == LabelLocation.LeftEdge)
				{
					billetCoords.X -= billetrect.Width;
				}
			}
			if (DistanceMath.TryGetIntersection(bottomBorderLeft, bottomBorderRight, left, right, out intersection) && billetCoords.Y + billetrect.Height >= clientRect.Bottom)
			{
				out_intersectionPoint = intersection;
				billetCoords = Point.Round(intersection);
				billetCoords.Y -= billetrect.Height;
				if (billetLocation == LabelLocation.LeftEdge)
				{
					billetCoords.X -= billetrect.Width;
				}
			}
			// A non-empty crossing means the origin was built in client-relative coordinates, so
			// it is moved back by the client area's Y.
			if (out_intersectionPoint != PointF.Empty)
			{
				billetCoords.Y += clientRect.Y;
			}
			return billetCoords;
		}

		/// <summary>
		/// Levels are computed and drawn before base.Draw runs, so ExtraValues and BilletRects are
		/// current after each paint.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			DrawLevels(gr, ww, false);
			base.Draw(gr, ww, param);
		}

		/// <summary>
		/// Highlighted levels are redrawn only while the pointer is over the drawing; the anchor
		/// handles are drawn in either case.
		/// </summary>
		protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{
			if (IsPointerOnDrawing())
			{
				DrawLevels(gr, ww, true);
			}
			DrawAllPoints(gr, ww);
		}

		/// <summary>
		/// The base line follows the tool's ray setting; the side to the third anchor never extends
		/// as a ray.
		/// </summary>
		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[1][0], ScreenPoints[1][1], Tool.Ray);
			DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[2][0], ScreenPoints[2][1], RayDirection.None);
		}

		public override bool BilletIsSelectCheck(int x, int y)
		{
			// BilletRects and billetAnchors are indexed together. billetAnchors follows the level
			// count when the levels are drawn.
			for (int i = 0; i < BilletRects.Count() && i < billetAnchors.Length; i++)
			{
				// Each caption is tested rotated by the same truncated angle, about the same
				// pivot, that DrawRotatedText used.
				if (IsRotatedRectangleHit(BilletRects[i], (int)angle, new Point(x, y), billetAnchors[i]))
				{
					return true;
				}
			}
			return false;
		}

        #region Fields

        /// <summary>
        /// Base line angle in degrees from the last DrawLevels, truncated to int wherever captions
        /// are rotated or hit-tested.
        /// </summary>
        protected internal double angle;
        /// <summary>
        /// One caption pivot per level, in window coordinates, matched by index with BilletRects.
        /// </summary>
        protected internal Point[] billetAnchors;

        /// <summary>Which way the channel's base runs from its first point, and which side its third point lies on.</summary>
        protected internal HorizontalSide horizontalSide;
        /// <summary>
        /// Both side fields are reset on every DrawLevels call, before any caption is placed.
        /// </summary>
        protected internal VerticalSide verticalSide;

        protected internal enum HorizontalSide { Left, Right }

        protected internal enum VerticalSide { Up, Down }

        #endregion
    }
}
