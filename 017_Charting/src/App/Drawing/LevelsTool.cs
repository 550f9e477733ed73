/*
 * Draws horizontal price levels between two anchors. Each level's price comes from the tool and is
 * mapped to a screen Y in the chart's scale mode. Each line is drawn from the leftmost anchor to
 * five anchor-widths further right, capped at the window edge. The drawn segment is kept in the
 * level's ExtraValues as left, Y and right, which IsSelectCheck reads back, and each caption's
 * rectangle goes into BilletRects.
 */
using System;
using System.Drawing;
using ChartTools;
using Charting;
using ChartTools2;
using FibonacciLevel = global::Charting.FibonacciLevel;
using LevelStyle = ChartTools2.FibonacciToolBase.LevelStyle;

namespace App.Drawing
{
	public class LevelsTool : ChartDrawing
	{
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			FibonacciLevel[] levels = (Tool as FibonacciRetracementTool2).Levels;
			foreach (FibonacciLevel level in levels)
			{
				// ExtraValues holds three values here, so both segment ends share index 1 as their
				// Y.
				if (level.ExtraValues != null && IsPointNearSegment(new Point(level.ExtraValues[0], level.ExtraValues[1]), new Point(level.ExtraValues[2], level.ExtraValues[1]), screenRect, x, y))
				{
					return true;
				}
			}
			// Then tests the infinite line through the two anchors, within HandleRadius; the base
			// check is never consulted.
			if (DistanceMath.DistanceToLine(ScreenPoints[0], ScreenPoints[1], x, y) <= Tool.HandleRadius)
			{
				return true;
			}
			return false;
		}

		public LevelsTool(DrawingTool dataCacheTool)
			: base(dataCacheTool)
		{
			BilletCount = (dataCacheTool as FibonacciRetracementTool2).Levels.Length;
		}

		private void DrawLevels(Graphics gr, ChartWindow ww, bool highlight)
		{
			FibonacciRetracementTool2 tool = Tool as FibonacciRetracementTool2;
			if (tool != null)
			{
				FibonacciLevel[] levels = tool.Levels;
				double[][] points = Tool.Points;
				Rectangle clientRect = ww.ClientRectangle;
				RayDirection ray = Tool.Ray;
				int width = Math.Abs(ScreenPoints[1][0] - ScreenPoints[0][0]);
				int left = Math.Min(ScreenPoints[0][0], ScreenPoints[1][0]);
				// Anchors at x 300 and 200 give width 100, left 200 and right min(700,
				// clientRect.Right).
				int right = Math.Min(width * 5 + left, clientRect.Right);
				// Without a main series or its settings, prices are mapped as Normal.
				DataMode mode = ((ww.HasMainSeries && ww.Chart?.CurrentSeries?.Settings != null) ? ww.Chart.CurrentSeries.Settings.ScaleType : DataMode.Normal);
				for (int i = 0; i < levels.Length; i++)
				{
					double price = tool.CalculatePriceByLevel(levels[i].Level, roundPrice: false);
					int levelY = 0;
					switch (mode)
					{
					case DataMode.Normal:
						levelY = (int)ww.Mapper.PriceToValue(price);
						break;
					case DataMode.Logarithmic:
						levelY = (int)ww.Mapper.PriceToValue(ww.Chart.CurrentSeries.Settings.LogScale.ToScale(price));
						break;
					case DataMode.Percent:
						levelY = (int)ww.Mapper.PriceToValue(ww.Chart.CurrentSeries.Settings.RelativeScale.ToScale(price));
						break;
					}
					LevelStyle style = tool.GetLevelStyle(highlight, levels, i);
					// Only levels strictly inside the client area vertically are drawn and stored.
					// Others keep their previous ExtraValues but still go on to the caption steps
					// below.
					if (levelY > clientRect.Y && levelY < clientRect.Y + clientRect.Height)
					{
						levels[i].ExtraValues = new int[3] { left, levelY, right };
						DrawRayLine(gr, ww, left, levelY, right, levelY, ray, style.LinePen, Tool.SelectionPen, highlight, Tool.HandlePen);
					}
					int labelX = Math.Min(ScreenPoints[0][0], ScreenPoints[1][0]);
					// labelX is the leftmost anchor when it lies inside the window; otherwise it
					// is the client left, or right when the client left is already past right.
					// Only the test below uses it.
					labelX = ((labelX > clientRect.X) ? labelX : ((clientRect.X >= right) ? right : clientRect.X));
					// No captions are drawn in the highlight pass, or when both anchors share a Y.
					if (highlight || !(ScreenPoints[0][1] != ScreenPoints[1][1]))
					{
						continue;
					}
					string priceText = UserSession.Current.formatPrice(Tool.Instrument, price);
					if (labelX >= clientRect.Right)
					{
						continue;
					}
					// Price mode shows the price, Percent shows the formatted level with %,
					// PercentAndPrice shows both as level% (price), and any other mode shows
					// nothing.
					string caption = ((tool.PriceLabelMode != LabelMode.Price) ? ((tool.PriceLabelMode == LabelMode.Percent) ? (FormatFibonacciLevel(levels[i].Level, points, Tool.Instrument) + "%") : ((tool.PriceLabelMode == LabelMode.PercentAndPrice) ? (FormatFibonacciLevel(levels[i].Level, points, Tool.Instrument) + "% (" + priceText + ")") : string.Empty)) : priceText);
					Point point = Point.Empty;
					Size size = Size.Round(gr.MeasureString(caption, style.CaptionFont));
					switch (tool.CaptionLocation)
					{
					case LabelLocation.Left:
					case LabelLocation.LeftEdge:
						point = new Point(left - size.Width - 14, levelY - 5);
						// LeftEdge pins an off-screen caption 4 pixels inside the left edge.
						// Otherwise, when no ray runs left, the caption drops below the line by
						// half its height plus 4.
						if (point.X < ww.ClientRectangle.Left && tool.CaptionLocation == LabelLocation.LeftEdge)
						{
							point.X = clientRect.Left + 4;
						}
						else if (ray == RayDirection.None || ray == RayDirection.Right)
						{
							point.Y += size.Height / 2 + 4;
						}
						if (right < 0)
						{
							caption = string.Empty;
						}
						break;
					case LabelLocation.Right:
					case LabelLocation.RightEdge:
						point = new Point(right + 6, levelY - 5);
						// RightEdge mirrors this, keeping the caption 14 pixels inside the right
						// edge, and the drop applies when no ray runs right.
						if (point.X + size.Width + 14 > ww.ClientRectangle.Width && tool.CaptionLocation == LabelLocation.RightEdge)
						{
							point.X = ww.ClientRectangle.Width - size.Width - 14;
						}
						else if (ray == RayDirection.None || ray == RayDirection.Left)
						{
							point.Y += size.Height / 2 + 4;
						}
						if (left > ww.ClientRectangle.Width)
						{
							caption = string.Empty;
						}
						break;
					}
					BilletRects[i] = DrawLabel(gr, ww, point.X, point.Y, caption, style.CaptionFont, style.CaptionFontColor);
				}
			}
		}

		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			DrawLevels(gr, ww, false);
			base.Draw(gr, ww, param);
		}

		protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{
			if (IsPointerOnDrawing())
			{
				DrawLevels(gr, ww, true);
			}
			DrawAllPoints(gr, ww);
		}

		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[1][0], ScreenPoints[1][1], RayDirection.None);
		}
	}
}
