/*
 * Draws a Fibonacci fan. For each level, a ray starts at the first anchor, heads toward a point on
 * the vertical through the second anchor, and extends to twenty-one times the anchors' horizontal
 * span. Captions go where each ray leaves the window at the top or bottom, and at the side the fan
 * points toward. DrawLevels serves both Draw and the highlighted selection pass. It stores each
 * ray's far screen y in the level's ExtraValues, and IsSelectCheck reads that value back, so hit
 * testing reflects the most recent draw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using ChartTools;
using Charting;
using ChartTools2;
// What the fan's level captions show (ctEmpty: none).
using ConeText = ChartTools2.FibonacciFanTool.FanDataFormat;

using LorbeVik.Cache.Instruments;
using System.Drawing.Imaging;


namespace App.Drawing {
	public class ExtendedLevelsDrawing : ChartDrawing
	{
		public ExtendedLevelsDrawing(DrawingTool dcTool)
			: base(dcTool)
		{
			TextFormat = new StringFormat();

			// One caption slot per level; the tool must be a FibonacciFanTool.
			BilletCount = ((FibonacciFanTool)dcTool).Levels.Length;

			TextFormat.LineAlignment = StringAlignment.Far; // Bot
			TextFormat.Alignment = StringAlignment.Far; // Rgt
			TextFormat.FormatFlags = StringFormatFlags.NoWrap;
		}

		void DrawLevels(Graphics gr, ChartWindow ww, bool highlight)
		{
			FibonacciFanTool fanDC = ((FibonacciFanTool)Tool);
			global::Charting.FibonacciLevel[] genLines = fanDC.Levels;
			double[][] fanPoints = fanDC.AnchorPoints;
			Rectangle screenRect = ww.ClientRectangle;

			Font drawFont = fanDC.TextFont;
			InstrumentDescription priceDescription = fanDC.Instrument;


			// The main series' scale type decides how a price becomes a screen y below; with no
			// main series or settings, the plain mapping is used.
			DataMode fmt =
				ww.HasMainSeries && ww.Chart.CurrentSeries.Settings != null
					? ww.Chart.CurrentSeries.Settings.ScaleType
					: DataMode.irfDefault;

			for (int i = 0; i < genLines.Length; i++)
			{
				FibonacciToolBase.LevelStyle clr = fanDC.GetLevelStyle(highlight, genLines, i);

				// Screen y at fraction (90 − level)/100 of the way from the first to the second
				// anchor: level 0 gives 0.9 of the gap, and level 90 is level with the first
				// anchor.
				double y1 = ScreenPoints[0][1] + (ScreenPoints[1][1] - ScreenPoints[0][1])*(90.0 - genLines[i].Level)/100.0;

				double rawP_dr_4 =
					fanPoints[0][1] + (fanPoints[1][1] - fanPoints[0][1])*
						(90.0 - genLines[i].Level)/100.0;

				// Extends the price offset from the first anchor 21-fold, matching the ray end's x
				// of first anchor plus 21 times the horizontal span. Example: anchor price 100 and
				// level price 110 give 310.
				double y2 = rawP_dr_4 + (rawP_dr_4 - fanPoints[0][1])*20.0;

				switch (fmt)
				{
					case DataMode.irfDefault:
						y2 = ww.ValueAxis.PriceToValue(y2);
						break;
					case DataMode.irfTick:
						y2 = ww.ValueAxis.PriceToValue(ww.Chart.CurrentSeries.Settings.LogScale.ToScale(y2));
						break;
					case DataMode.irfScale:
						y2 = ww.ValueAxis.PriceToValue(ww.Chart.CurrentSeries.Settings.RelativeScale.ToScale(y2));
						break;
				}

				ChartDrawing.DrawRayLine(
					gr, ww, 
					ScreenPoints[0][0],
					ScreenPoints[0][1],
					ScreenPoints[1][0] + 20*(ScreenPoints[1][0] - ScreenPoints[0][0]),
					y2,
					RayDirection.None,
					clr.LinePen,
					Tool.SelectionPen,
					highlight,
					Tool.HandlePen);

				genLines[i].ExtraValues = new int[] { (int)y2 };

				if (!highlight)
				{
					int tx_bX = screenRect.Right;

					string szText =
						ChartDrawing.FormatFibonacciLevel(
							genLines[i].Level, fanPoints, priceDescription);

					SizeF strsz = gr.MeasureString(szText, clr.CaptionFont);

					// The text is measured before ctEmpty blanks it, so the side placement still
					// reserves the full text width.
					if (fanDC.FibanacciDataFormat == ConeText.ctEmpty)
					{
						szText = string.Empty;
					}

					// A ray heading down is labelled where it crosses the client bottom, otherwise
					// where it crosses the top. The x comes from the line through the first anchor
					// and (second anchor x, y1). A NaN result (0/0, or infinity times zero) skips
					// the rest of this level, side label included; an infinite result fails the
					// range check.
					if (ScreenPoints[0][1] < y1)
					{
						double LeftXB_dr_ind = ((double)screenRect.Height + screenRect.Y - y1)/(y1 - ScreenPoints[0][1])*(ScreenPoints[1][0] - ScreenPoints[0][0]) +
							ScreenPoints[1][0];

						if (double.IsNaN(LeftXB_dr_ind))
						{
							continue;
						}

						if (LeftXB_dr_ind > 0 && LeftXB_dr_ind < screenRect.Width && ScreenPoints[0][1] < screenRect.Height + screenRect.Y)
						{
							BilletRects[i] =
								DrawLabel(
									gr,
									ww,
									(int)LeftXB_dr_ind,
									screenRect.Height + (int)screenRect.Y - ((int)drawFont.Height - 4)/2,
									szText,
									clr.CaptionFont,
									clr.CaptionFontColor);
						}
					}
					else
					{
						double LeftYB_dr_ind  = (screenRect.Y - y1)/(y1 - ScreenPoints[0][1])*(ScreenPoints[1][0] - ScreenPoints[0][0]) + ScreenPoints[1][0];

						if (double.IsNaN(LeftYB_dr_ind))
						{
							continue;
						}

						if (LeftYB_dr_ind > screenRect.X && LeftYB_dr_ind < screenRect.Width &&
						    (ScreenPoints[0][1] - (int)screenRect.Y > 0))
						{
							BilletRects[i] =
								DrawLabel(
									gr,
									ww,
									(int)LeftYB_dr_ind,
									((int)(clr.CaptionFont.Height + 2 + (int)screenRect.Y)),
									szText,
									clr.CaptionFont,
									clr.CaptionFontColor);
						}
					}

					// The side label goes rotated at the right edge when the second anchor is
					// right of the first, and otherwise at the left edge; mY is the ray's y at
					// that edge. When both labels are drawn, this one overwrites BilletRects[i].
					if (ScreenPoints[1][0] > ScreenPoints[0][0]) // Rigth
					{
						double mY =
							((double)tx_bX - ScreenPoints[1][0])*(y1 - ScreenPoints[0][1])/(ScreenPoints[1][0] - ScreenPoints[0][0]) + y1;

						if (!double.IsNaN(mY) && !(mY > screenRect.Bottom) && !(mY < 0) && ScreenPoints[0][0] <= tx_bX)
						{
							using (SolidBrush tbr = new SolidBrush(clr.CaptionFontColor))
							{
								BilletRects[i] =
									DrawRotatedText(
										gr, szText, clr.CaptionFont, new Point(tx_bX - (int)strsz.Width - 8, Convert.ToInt32(mY)));
							}
						}
					}
					else
					{
						double mY =
							((double)screenRect.X - ScreenPoints[1][0])*(y1 - ScreenPoints[0][1])/(ScreenPoints[1][0] - ScreenPoints[0][0]) + y1;

						if (!double.IsNaN(mY) && !(mY > screenRect.Bottom) && !(mY < 0) && ScreenPoints[0][0] >= 0)
						{
							BilletRects[i] = DrawLabel(gr, ww, screenRect.Left + 1, Convert.ToInt32(mY) + 4, szText, clr.CaptionFont, clr.CaptionFontColor);
						}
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

		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			global::Charting.FibonacciLevel[] genLines = ((FibonacciFanTool)Tool).Levels;

			// Each non-null level is tested against the segment from the first anchor to the far
			// end stored by the last DrawLevels.
			foreach (global::Charting.FibonacciLevel line in genLines)
			{
				if ((line != null) && IsPointNearSegment(
					new Point(ScreenPoints[0][0], ScreenPoints[0][1]),
					new Point((ScreenPoints[1][0] + 20*(ScreenPoints[1][0] - ScreenPoints[0][0])), line.ExtraValues[0]),
					screenRect, x, y))
					return true;
			}

			return base.IsSelectCheck(x, y, screenRect);
		}

		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			DrawLineWithRay(
				gr, ww, 
				ScreenPoints[0][0], ScreenPoints[0][1],
				ScreenPoints[1][0], ScreenPoints[1][1],
				Tool.Direction);
		}

        #region Fields

        public StringFormat TextFormat { get; set; }

        #endregion
    }

}
