/*
 * Draws Fibonacci retracement levels as horizontal lines at the prices the tool computes for each
 * level. Each line starts at the leftmost of the first two anchors and runs five times the
 * horizontal gap between the second and third anchors. Each line is captioned with price,
 * percentage or both at one end. DrawLevels serves both the normal and highlighted passes and
 * stores each visible line's segment in the level's ExtraValues for IsSelectCheck. The generating
 * lines join the three anchors in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using ChartTools;
using Charting;
using ChartTools2;

using LorbeVik.Cache.Instruments;
using System.Drawing.Imaging;


namespace App.Drawing {

	public class HorizontalLevelsDrawing : ChartDrawing
	{
		public HorizontalLevelsDrawing(DrawingTool dcTool)
			: base(dcTool)
		{
			BilletCount = ((FibonacciRetracementTool)dcTool).Levels.Length;
		}

		void DrawLevels(Graphics gr, ChartWindow ww, bool highlight)
		{
			FibonacciRetracementTool fanDC = ((FibonacciRetracementTool)Tool);
			global::Charting.FibonacciLevel[] genLines = fanDC.Levels;
			double[][] fanPoints = fanDC.AnchorPoints;
			Rectangle screenRect = ww.ClientRectangle;

			// Prices are computed once per level up front; the second loop maps each one to a
			// screen y.
			List<double> paramValues = new List<double>(genLines.Length);

			for (int i = 0; i < genLines.Length; i++) {
				paramValues.Add(fanDC.CalculatePriceByLevel(genLines[i].Level, false));
			}

			int bar2 = Math.Abs(ScreenPoints[2][0] - ScreenPoints[1][0]);
			int barBegin = Math.Min(ScreenPoints[0][0], ScreenPoints[1][0]);

			// Example: anchors at x 100 and 200 and a third at 260 give a 60 px gap, so lines run
			// from x 100 to 400, or only to the client right edge if that is nearer.
			int barEnd = Math.Min((bar2 * 5) + barBegin, screenRect.Right);

			var fmt =
				ww.HasMainSeries && ww.Chart.CurrentSeries.Settings != null
					? ww.Chart.CurrentSeries.Settings.ScaleType
					: DataMode.irfDefault;

			for (int i = 0; i < genLines.Length; i++)
			{ 
				double tangecs = paramValues[i];


				int spid = 0;

				// In log or relative mode the price is first transformed by the series scale, then
				// converted to a screen y; any other mode leaves spid at 0.
				switch (fmt)
				{
					case DataMode.irfDefault:
						spid = (int)ww.ValueAxis.PriceToValue(tangecs);
						break;
					case DataMode.irfTick:
						spid = (int)ww.ValueAxis.PriceToValue(ww.Chart.CurrentSeries.Settings.LogScale.ToScale(tangecs));
						break;
					case DataMode.irfScale:
						spid = (int)ww.ValueAxis.PriceToValue(ww.Chart.CurrentSeries.Settings.RelativeScale.ToScale(tangecs));
						break;
				}

				FibonacciToolBase.LevelStyle clr = fanDC.GetLevelStyle(highlight, genLines, i);

				// Only lines strictly inside the client area are drawn and stored. An off-screen
				// level keeps whatever ExtraValues it already had, and IsSelectCheck tests those.
				// Its caption is still placed below.
				if (spid > screenRect.Y && spid < screenRect.Bottom)
				{
					genLines[i].ExtraValues = new int[] { barBegin, spid, barEnd };

					ChartDrawing.DrawRayLine(gr, ww, barBegin, spid, barEnd, spid, Tool.Direction, clr.LinePen, Tool.SelectionPen, highlight, Tool.HandlePen);
				}

				// DrTx
				int tx_bX = Math.Min(ScreenPoints[0][0], ScreenPoints[1][0]);

				// Caption start x: the left anchor if it is right of the client left, else the
				// client left, but never past barEnd. Captions are skipped if this x is at or
				// beyond the right edge.
				tx_bX = (tx_bX > screenRect.X) ? tx_bX : ((int)screenRect.X < barEnd) ? (int)screenRect.X : barEnd;

				// No captions while highlighting, or when the first two anchors share a screen y.
				if (!highlight && (ScreenPoints[0][1] != ScreenPoints[1][1]))
				{
					string price = UserSession.Current.formatPrice(Tool.Instrument, tangecs);

					if (tx_bX < screenRect.Right)
					{
						string szText;

						switch (((FibonacciRetracementTool)Tool).CaptionMode)
						{
							case LabelMode.frtPrice:
								szText = price;
								break;

							case LabelMode.frtPercent:
								szText = ChartDrawing.FormatFibonacciLevel(genLines[i].Level, fanPoints, Tool.Instrument) + "%";
								break;

							case LabelMode.frtPercentPrice:
								szText = ChartDrawing.FormatFibonacciLevel(genLines[i].Level, fanPoints, Tool.Instrument) + "% (" + price + ")";
								break;

							default:
								szText = string.Empty;
								break;
						}

						Point pt_dr_new2 = Point.Empty;

						Size strsz = Size.Round(gr.MeasureString(szText, clr.CaptionFont));

						switch (fanDC.CaptionLocation)
						{
							// Top placements put the text left of barBegin with a 14 px gap and 5
							// px above the line. tlOutTop pulls it to 4 px inside the left edge if
							// it would start off-screen; otherwise a ray extending left shifts it
							// down by half the text height plus 4 px. The text is blanked when
							// barEnd is negative.
							case LabelLocation.tlInTop:
							case LabelLocation.tlOutTop:
								pt_dr_new2 = new Point(barBegin - Size.Round(strsz).Width - 14, spid - 5);

								if ((pt_dr_new2.X < ww.ClientRectangle.Left) && (fanDC.CaptionLocation == LabelLocation.tlOutTop))
								{
									pt_dr_new2.X = ww.ClientRectangle.Left + 4;
								}
								else if (Tool.Direction == RayDirection.Both || Tool.Direction == RayDirection.Left)
									pt_dr_new2.Y = pt_dr_new2.Y + Size.Round(strsz).Height/2 + 4;

								if (barEnd < 0)
								{
									szText = string.Empty;
								}

								break;

							// Bottom placements mirror this at barEnd + 6: clamped to the client
							// width for tlOutBottom, shifted down when the ray extends right, and
							// blanked when barBegin is past the client width.
							case LabelLocation.tlInBottom:
							case LabelLocation.tlOutBottom:
								pt_dr_new2 =
									new Point(
										barEnd + 6,
										spid - 5);

								if (
									(pt_dr_new2.X + Size.Round(strsz).Width + 14 > ww.ClientRectangle.Width) &&
									(fanDC.CaptionLocation == LabelLocation.tlOutBottom))
								{
									pt_dr_new2.X = ww.ClientRectangle.Width - Size.Round(strsz).Width - 14;
								}
								else if (Tool.Direction == RayDirection.Both || Tool.Direction == RayDirection.Right)
									pt_dr_new2.Y = pt_dr_new2.Y + Size.Round(strsz).Height/2 + 4;

								if (barBegin > ww.ClientRectangle.Width)
								{
									szText = string.Empty;
								}

								break;

							default:
								break;
						}

						// An unrecognised location draws the caption at (0,0); either way its
						// rectangle is kept per level.
						BilletRects[i] = DrawLabel(gr, ww, pt_dr_new2.X, pt_dr_new2.Y, szText, clr.CaptionFont, clr.CaptionFontColor);
					}
				}
			}
		}

		/// <summary>
		/// Рисует объект
		/// </summary>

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

		/// <summary>
		/// Рисует генератрису объекта (если есть)
		/// </summary>

		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			// Both generating lines extend both ways regardless of the tool's Direction.
			DrawLineWithRay(
				gr, ww, 
				ScreenPoints[0][0], ScreenPoints[0][1],
				ScreenPoints[1][0], ScreenPoints[1][1],
				RayDirection.Both);

			DrawLineWithRay(
				gr, ww, 
				ScreenPoints[1][0], ScreenPoints[1][1],
				ScreenPoints[2][0], ScreenPoints[2][1],
				RayDirection.Both);
		}

		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			global::Charting.FibonacciLevel[] genLines = ((FibonacciRetracementTool)Tool).Levels;

			// A hit on any level's stored segment, or on the base class test, selects the drawing.
			for (int i = 0; i < genLines.Length; i++)
			{
				if (IsPointNearSegment(
					new Point(
						genLines[i].ExtraValues[0], 
						genLines[i].ExtraValues[1]),
					new Point(
						(genLines[i].ExtraValues[2]),
						genLines[i].ExtraValues[1]),
					screenRect, x, y))
					return true;
			}

			if (base.IsSelectCheck(x, y, screenRect))
				return true;

			return false;
		}
	}

}
