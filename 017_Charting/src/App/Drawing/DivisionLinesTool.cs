/*
 * Draws full-height vertical lines to the right of the second anchor, each placed at a percentage
 * of the horizontal distance between the two anchors, with an optional caption at each line's
 * foot. DrawLevels stores each drawn line in its level's ExtraValues, and IsSelectCheck measures
 * the pointer against them.
 */
using System.Drawing;
using ChartTools;
using Charting;
using LorbeVik.Cache.Instruments;
using ChartTools2;
using FibonacciLevel = global::Charting.FibonacciLevel;
using LevelStyle = ChartTools2.FibonacciToolBase.LevelStyle;

namespace App.Drawing
{
	public class DivisionLinesTool : ChartDrawing
	{
		public DivisionLinesTool(DrawingTool dcTool)
			: base(dcTool)
		{
			BilletCount = (Tool as FibonacciTimeGoalTool).Levels.Length;
		}

		private void DrawLevels(Graphics gr, ChartWindow ww, bool highlight)
		{
			FibonacciTimeGoalTool tool = Tool as FibonacciTimeGoalTool;
			FibonacciLevel[] levels = tool.Levels;
			double[][] points = tool.Points;
			Rectangle clientRect = ww.ClientRectangle;
			// Signed: negative when the second anchor lies left of the first, so the levels then
			// run leftward.
			int width = ScreenPoints[1][0] - ScreenPoints[0][0];
			InstrumentDescription instrument = tool.Instrument;
			for (int i = 0; i < levels.Length; i++)
			{
				LevelStyle style = tool.GetLevelStyle(highlight, levels, i);
				// Level is a percentage. With anchors at x 100 and 200 and a level of 61.8, the
				// line lands at 200 + 100 × 0.618 = 261 after truncation.
				int lineX = (int)((double)ScreenPoints[1][0] + (double)width * levels[i].Level * 0.01);
				// Lines on or beyond the client edges are skipped, leaving their ExtraValues as
				// last stored.
				if (lineX <= clientRect.X || lineX >= clientRect.Right)
				{
					continue;
				}
				DrawRayLine(gr, ww, lineX, clientRect.Y + 2, lineX, clientRect.Bottom - 1, RayDirection.None, style.LinePen, null, highlight, Tool.HandlePen);
				levels[i].ExtraValues = new int[4]
				{
					lineX,
					clientRect.Y + 2,
					lineX,
					clientRect.Bottom - 1
				};
				// The highlight pass redraws only the lines; captions come from the normal pass.
				if (highlight)
				{
					continue;
				}
				string text = FormatFibonacciLevel(levels[i].Level, points, instrument);
				Point point = Point.Empty;
				switch (tool.CaptionLocation)
				{
				case LabelLocation.Left:
					point = new Point((int)(lineX - gr.MeasureString(text, style.CaptionFont).Width - 7f), clientRect.Bottom - 5);
					break;
				case LabelLocation.Right:
					point = new Point(lineX + 3, clientRect.Bottom - 5);
					break;
				}
				// A CaptionMode of 0 suppresses the caption and leaves BilletRects unchanged.
				if (tool.CaptionMode != 0)
				{
					BilletRects[i] = DrawLabel(gr, ww, point.X, point.Y, text, style.CaptionFont, style.CaptionFontColor);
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

		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			FibonacciLevel[] levels = (Tool as FibonacciTimeGoalTool).Levels;
			foreach (FibonacciLevel level in levels)
			{
				// Levels that have never been drawn have no ExtraValues and are skipped.
				if (level.ExtraValues != null && DistanceMath.DistanceToSegment(new int[2] { level.ExtraValues[0], level.ExtraValues[1] }, new int[2] { level.ExtraValues[2], level.ExtraValues[3] }, x, y) <= Tool.HandleRadius)
				{
					return true;
				}
			}
			return base.IsSelectCheck(x, y, screenRect);
		}

		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[1][0], ScreenPoints[1][1], Tool.Ray);
		}
	}
}
