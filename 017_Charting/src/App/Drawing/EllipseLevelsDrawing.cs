/*
 * Draws one ellipse per Fibonacci level, centred on the first anchor, with half-axes equal to the
 * screen offset between the two anchors scaled by the level percentage. DrawLevels serves both the
 * normal pass (Draw) and the highlighted selection pass (DrawSelection). In the normal pass it
 * also places a caption per level and stores the caption's rectangle in BilletRects. The next pass
 * hands that rectangle to GetOuterLabelPosition, which moves outer captions onto a visible
 * crossing of the ellipse with the window edge. Hit testing uses only the ellipse of the final
 * level.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

using ChartTools;
using Charting;
using ChartTools2;

using LorbeVik.Cache.Instruments;


namespace App.Drawing
{ 
	public class EllipseLevelsDrawing : ChartDrawing
	{
		public EllipseLevelsDrawing(DrawingTool dcTool)
			: base(dcTool)
		{
			// One caption rectangle slot per level, indexed like Levels; the tool passed in must
			// be a FibonacciEllipseTool or the cast throws.
			BilletCount = ((FibonacciEllipseTool)dcTool).Levels.Length;
		}

		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			using (GraphicsPath gp = new GraphicsPath())
			{

			global::Charting.FibonacciLevel[] genLines = ((FibonacciEllipseTool)Tool).Levels;

			// Only the last entry of Levels is hit-tested, so the array must be non-empty.
			int p = genLines.Length - 1; // Если последняя

			// Example: anchors (200,150) and (100,100) at level 100 give half-axes 100 and 50, so
			// the bounding box starts at (100,100) with size 200×100, centred on the first anchor.
			gp.AddEllipse(
				new Rectangle(
					(ScreenPoints[0][0]) - (int)((ScreenPoints[0][0] - ScreenPoints[1][0])*(genLines[p].Level)/100.0),
					(ScreenPoints[0][1]) - (int)((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[p].Level)/100.0),
					(int)((ScreenPoints[0][0] - ScreenPoints[1][0])*(genLines[p].Level)/100.0)*2,
					(int)((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[p].Level)/100.0)*2));

			return gp.IsVisible(x, y);
			}
		}

		void DrawLevels(Graphics gr, ChartWindow ww, bool highlight)
		{
			FibonacciEllipseTool ifibDC = ((FibonacciEllipseTool)Tool);

			global::Charting.FibonacciLevel[] genLines = ifibDC.Levels;

			double[][] userAnchorPoints = ifibDC.AnchorPoints;

			// True when the first anchor lies below the second on screen, since y grows downward;
			// it picks the sign that takes the caption points to the ellipse's lower and upper
			// edges.
			bool renderFromDPliceToSPlice = ScreenPoints[0][1] > ScreenPoints[1][1];
			InstrumentDescription dcTxtsym = ifibDC.Instrument;

			for (int i = 0; i < genLines.Length; i++)
			{
				FibonacciToolBase.LevelStyle clr = ifibDC.GetLevelStyle(highlight, genLines, i);

				Rectangle rect =
					new Rectangle(
						ScreenPoints[0][0] - (int)((ScreenPoints[0][0] - ScreenPoints[1][0])*(genLines[i].Level)/100.0),
						ScreenPoints[0][1] - (int)((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[i].Level)/100.0),
						(int)((ScreenPoints[0][0] - ScreenPoints[1][0])*(genLines[i].Level)/100.0)*2,
						(int)((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[i].Level)/100.0)*2);

				if (highlight)
				{
					gr.DrawEllipse(ifibDC.HandlePen, rect);
				}

				gr.DrawEllipse(clr.LinePen, rect);

				// No captions while highlighting, or when the anchors are within 5 px of each
				// other horizontally or vertically.
				if (!highlight && (Math.Abs(ScreenPoints[0][0] - ScreenPoints[1][0]) > 5) && (Math.Abs(ScreenPoints[0][1] - ScreenPoints[1][1]) > 5))
				{
					string sum =
						ChartDrawing.FormatFibonacciLevel(
							genLines[i].Level, userAnchorPoints, dcTxtsym);

					SizeF sz = gr.MeasureString(sum, clr.CaptionFont);

					Point bottomPoint;
					Point topPoint;

					// Both points are centred on the anchor using the text width plus 9 px. The
					// branches differ only in the sign of the offset, so bottomPoint sits 5 px
					// above the lower edge and topPoint one text height plus 5 px below the upper
					// edge. Example: anchor y 150 and 100 at level 50 give offset 25, bottomPoint
					// y 170, topPoint y 130 plus the text height.
					if (renderFromDPliceToSPlice)
					{
						bottomPoint =
							new Point(
								(ScreenPoints[0][0] - ((int)sz.Width + 9)/2),
								(ScreenPoints[0][1] + (int)(((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[i].Level)/100.0)) - 5));

						topPoint =
							new Point(
								(ScreenPoints[0][0] - ((int)sz.Width + 9)/2),
								(ScreenPoints[0][1] - (int)(((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[i].Level)/100.0)) + (int)sz.Height + 5));
					}
					else
					{
						bottomPoint =
							new Point(
								(ScreenPoints[0][0] - ((int)sz.Width + 9)/2),
								(ScreenPoints[0][1] - (int)(((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[i].Level)/100.0)) - 5));

						topPoint =
							new Point(
								(ScreenPoints[0][0] - ((int)sz.Width + 9)/2),
								(ScreenPoints[0][1] + (int)(((ScreenPoints[0][1] - ScreenPoints[1][1])*(genLines[i].Level)/100.0)) + (int)sz.Height + 5));
					}

					// Points just right (inc) and left (lc) of the ellipse at the anchor's height.
					// GetOuterLabelPosition falls back to inc when a caption overflows the right
					// side and the ellipse does not reach the right boundary line.
					Point inc = new Point((ScreenPoints[0][0] + rect.Width/2 + 3), ScreenPoints[0][1] + (int)sz.Height + 2);
					Point lc = new Point((ScreenPoints[0][0] - rect.Width/2 - ((int)sz.Width + 9) - 3), ScreenPoints[0][1] + ((int)sz.Height + 5)/2);

					Point coords = Point.Empty;

					// Inner alignments keep the computed point. Outer alignments pass it to
					// GetOuterLabelPosition along with the rectangle this caption had on the
					// previous draw. Any other alignment leaves the caption at (0,0).
					switch (ifibDC.TextAlignment)
					{
						case LabelAlignment.tlInTop:
						case LabelAlignment.tlOutTop:
							coords = topPoint;

							if (ifibDC.TextAlignment == LabelAlignment.tlOutTop)
								coords = this.GetOuterLabelPosition(ww, bottomPoint, topPoint, inc, lc, renderFromDPliceToSPlice, coords, rect, BilletRects[i], ifibDC.TextAlignment);

							break;

						case LabelAlignment.tlInBottom:
						case LabelAlignment.tlOutBottom:
							coords = bottomPoint;

							if (ifibDC.TextAlignment == LabelAlignment.tlOutBottom)
								coords = GetOuterLabelPosition(ww, topPoint, bottomPoint, inc, lc, renderFromDPliceToSPlice, coords, rect, BilletRects[i], ifibDC.TextAlignment);

							break;

						default:
							break;
					}

					// Captions are drawn and their rectangles recorded only in the frtFibLine
					// format; otherwise BilletRects[i] keeps its earlier value.
					if (ifibDC.DataFormat == FibonacciEllipseTool.FibEllipseDataFormat.frtFibLine)
						BilletRects[i] = DrawLabel(gr, ww, coords.X, coords.Y, sum, clr.CaptionFont, clr.CaptionFontColor);
				}
			}
		}

		/// <summary>
		/// Edge checks run in the order left, bottom, top, right, and each can overwrite the point
		/// chosen before it. The work is done in client-relative coordinates, and the client top is
		/// added back only when a crossing was used.
		/// </summary>
		Point GetOuterLabelPosition(
			ChartWindow ww,
			Point top,
			Point bot,
			Point left,
			Point right,
			bool isVertical, 
			Point coords, 
			Rectangle rect, 
			Rectangle billetrect, 
			LabelAlignment location)
		{
			#region GetBound_Region_Coordinates

			// Справа

			PointF topRegion = new PointF(ww.ClientRectangle.Width - billetrect.Width, 0);
			PointF botRegion = new PointF(ww.ClientRectangle.Width - billetrect.Width, ww.ClientRectangle.Height);

			PointF topLimit = new PointF(0, ww.ClientRectangle.Height);
			PointF botLimit = new PointF(ww.ClientRectangle.Width, ww.ClientRectangle.Height);

			// Сверху снизу

			PointF topLeftRegionLeft = new PointF(0, 0);
			PointF topLeftRegionRight = new PointF(ww.ClientRectangle.Width, 0);

			PointF leftRegionLeft = new PointF(ww.ClientRectangle.Left, 0);
			PointF leftRegionRight = new PointF(ww.ClientRectangle.Left, ww.ClientRectangle.Height);

			rect.Y = rect.Y - ww.ClientRectangle.Y;

			#endregion

			#region CheckPositionRightLeft_Left

			bool hasPicnhed = false;

			// Left edge: used only when the caption starts at or left of the client's left side.
			// Bottom captions take the first crossing; top captions take the second crossing if
			// there is one and are pushed down by the caption height.
			PointF[] pin1 = // left border region
				DistanceMath.IntersectLineWithEllipse(	rect,
						leftRegionLeft,
						leftRegionRight,
						true);
			if (pin1.Length != 0)
			{
				if (ww.ClientRectangle.Left >= coords.X)
				{
					if (location == LabelAlignment.tlOutBottom)
					{
						coords = Point.Round(pin1[0]);
					} else if (location == LabelAlignment.tlOutTop)
					{
						if (pin1.Length > 1)
							coords = Point.Round(pin1[1]);
						else coords = Point.Round(pin1[0]);

						coords.Y += billetrect.Height;
					}

					hasPicnhed = true;
				}
			}

			// Bottom edge applies only to tlOutBottom. With two crossings it takes the second when
			// the caption is in the right half of the window, otherwise the first, and then lifts
			// it 3 px.
			pin1 = // lower region
				DistanceMath.IntersectLineWithEllipse(rect, topLimit, botLimit, true);
			if (pin1.Length != 0)
			{
				if (location == LabelAlignment.tlOutBottom)
				{
					if (pin1.Length > 1)
					{
						if (coords.X > ww.ClientRectangle.Width/2)
							coords = Point.Round(pin1[1]);
						else coords = Point.Round(pin1[0]);
					} else coords = Point.Round(pin1[0]);

					coords.Y -= 3;
					hasPicnhed = true;
				}
			}

			pin1 = // upper region
				DistanceMath.IntersectLineWithEllipse(	rect,
						topLeftRegionLeft,
						topLeftRegionRight,
						true);
			if (pin1.Length != 0)
			{
				if (location == LabelAlignment.tlOutTop)
				{
					if (pin1.Length > 1)
					{
						if (coords.X > ww.ClientRectangle.Width/2)
							coords = Point.Round(pin1[1]);
						else coords = Point.Round(pin1[0]);
					} else coords = Point.Round(pin1[0]);

					coords.Y += billetrect.Height;
					hasPicnhed = true;
				}
			}

			// The right boundary line lies one caption width inside the window, so a caption
			// placed at its crossing still fits; it is used only when the caption would reach past
			// the right side.
			pin1 = // right border region
				DistanceMath.IntersectLineWithEllipse(rect, topRegion, botRegion, true);
			if (pin1.Length != 0)
			{
				if (coords.X + billetrect.Width >= ww.ClientRectangle.Right)
				{
					if (location == LabelAlignment.tlOutBottom)
					{
						coords = Point.Round(pin1[0]);
					} else if (location == LabelAlignment.tlOutTop)
					{
						if (pin1.Length > 1)
							coords = Point.Round(pin1[1]);
						else coords = Point.Round(pin1[0]);

						coords.Y += billetrect.Height;
					}

					hasPicnhed = true;
				}
			} else if (pin1.Length == 0) // occurs if whole region isn't drawn
			{
				// Without a crossing, an overflowing caption falls back to the point passed as
				// left, and that point is not shifted by the client top.
				if (coords.X + billetrect.Width >= ww.ClientRectangle.Right)
				{
					coords = left;
				}
			}

			if (hasPicnhed)
				coords.Y = coords.Y + ww.ClientRectangle.Y;

			#endregion

			return coords;
		}

		public override void Draw(
			Graphics gr,
			ChartWindow ww,
			DrawParams param)
		{
			DrawLevels(gr, ww, false);
			base.Draw(gr, ww, param);
		}

		/// <summary>
		/// Рисует выделение объекта
		/// </summary>

		protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{
			if (IsPointerOnDrawing())
				DrawLevels(gr, ww, true);

			DrawAllPoints(gr, ww);
		}

		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			DrawLineWithRay(
				gr, ww, 
				ScreenPoints[0][0], ScreenPoints[0][1],
				ScreenPoints[1][0], ScreenPoints[1][1],
				Tool.Direction);
		}
	}

}
