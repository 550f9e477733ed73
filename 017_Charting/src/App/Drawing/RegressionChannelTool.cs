/*
 * Draws a linear regression channel between a drawing's two anchors: a centre line, two offset
 * lines and two filled bands. Finishing a move or creation sets the tool's drawLine flag. The next
 * Draw then runs RecalculateRegression, which clears the flag, fits the bars between the anchors
 * and moves the anchors onto the fitted line. Fitting happens in the chart's scale space (plain,
 * log or percent), and values are mapped back to prices only when drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Charting;
using ChartTools;

namespace App.Drawing
{
	public class RegressionChannelTool : ChartDrawing
	{
		public RegressionChannelTool(DrawingTool tool) : base(tool) { }

		/// <summary>
		/// Расчет линии регрессии по барам между точками инструмента.
		/// </summary>
		/// <param name="ww">Окно, в котором будет отрисовываться линия</param>
		/// <param name="param">Параметры отображения графика</param>
		protected void RecalculateRegression(ChartWindow ww, DrawParams param)
		{
            ChartTools2.RegressionChannelTool sp = dc as ChartTools2.RegressionChannelTool;

            if (sp == null) return;

			// Clearing the flag first makes the fit run once per move. Slope stays null if the fit
			// fails, which suppresses the channel in Draw.
			sp.drawLine = false;
			sp.slope = null;

			double maxValue = Math.Min(sp.dataValues[0][0], sp.dataValues[1][0]);
			double minValue = Math.Max(sp.dataValues[0][0], sp.dataValues[1][0]);

			// The earlier anchor time is rounded up to a bar and the later one down, so only bars
			// inside the span are fitted. E.g. times mapping to bars 3.4 and 7.8 give bars 4 to 7.
			int ind_start = (int)Math.Ceiling(ww.scaler.TimeToBar((decimal)maxValue));
			int ind_end = (int)Math.Floor(ww.scaler.TimeToBar((decimal)minValue));

			List<double[]> selPoints = new List<double[]>();
			ChartSeries2 advChartSer = (ChartSeries2)param.SeriesRenderer.Series;
			int curr = 0;

			for (int x = ind_start; x <= ind_end; x++)
			{
				// Bars with no exact series entry are skipped, so the regression x counts existing
				// bars 1, 2, 3… rather than bar indices.
				if (advChartSer.GetIndex(x, CompareMode.Exact) >= 0)
				{
					// Each point is {ordinal, scaled price, series value 0}, and the third entry
					// later becomes the anchor's time.
					double[] currPoint = new double[3];
					currPoint[0] = curr + 1;

					switch (param.Chart.ScaleSettings.ScaleType)
					{
						case DataMode.month: currPoint[1] = advChartSer.GetValue(x, sp.PriceTypeCode); break;
						case DataMode.log: currPoint[1] = advChartSer.Settings.LogScale.ToScale(advChartSer.GetValue(x, sp.PriceTypeCode)); break;
						case DataMode.percent: currPoint[1] = advChartSer.Settings.RelativeScale.ToScale(advChartSer.GetValue(x, sp.PriceTypeCode)); break;
						// For any other scale type the price stays 0.
						default: break;
					}

					currPoint[2] = advChartSer.GetValue(x, 0);

					selPoints.Add(currPoint);
					curr++;
				}
			}

			// Fit may return null, and then no channel is drawn.
			sp.slope = LinearRegression.Fit(selPoints.ToArray());

			if (sp.slope != null)
			{
				// Начальные и конечные координаты.
				double startValue = sp.dataValues[0][0] < sp.dataValues[1][0] ? selPoints[0][0] : selPoints[selPoints.Count - 1][0];
				// Ordinals follow the anchors' time order, so the earlier anchor takes the first
				// fitted bar and the other takes the last.
				double endValue = sp.dataValues[0][0] < sp.dataValues[1][0] ? selPoints[selPoints.Count - 1][0] : selPoints[0][0];

				// Расчитаем точки: y = kx + b
				sp.dataValues[0][1] = sp.slope.getSlope() * startValue + sp.slope.getIntercept();
				// Anchor values become points on the fitted line, still in scale space; Draw
				// converts them to prices.
				sp.dataValues[1][1] = sp.slope.getSlope() * endValue + sp.slope.getIntercept();

				// Anchor times snap to the first and last fitted bar.
				sp.dataValues[0][0] = sp.dataValues[0][0] < sp.dataValues[1][0] ? selPoints[0][2] : selPoints[selPoints.Count - 1][2];
				sp.dataValues[1][0] = sp.dataValues[0][0] < sp.dataValues[1][0] ? selPoints[selPoints.Count - 1][2] : selPoints[0][2];

				// Screen points are rebuilt so this Draw already uses the moved anchors.
				UpdateScreenPoints(ww, null);
			}
		}
        
		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
            ChartTools2.RegressionChannelTool sp = dc as ChartTools2.RegressionChannelTool;

			if (sp != null) 
			{
				if (sp.drawLine)
				{
					RecalculateRegression(ww, param);
					// Notifies the chart after the anchors were rewritten.
					NotifyChartUpdate();
				}

				if (sp.slope != null)
				{
					System.Drawing.Point[] pp = new System.Drawing.Point[6];
					ChartSeries2 series = (ChartSeries2)param.SeriesRenderer.Series;

					// Перевод значения канала из шкалы регрессии в цену.
					Func<double, double> toPrice = null;
					switch (param.Chart.ScaleSettings.ScaleType)
					{
						case DataMode.month: toPrice = v => v; break;
						case DataMode.log: toPrice = v => series.Settings.LogScale.FromScale(v); break;
						case DataMode.percent: toPrice = v => series.Settings.RelativeScale.FromScale(v); break;
					}

					if (toPrice != null)
					{
						double deviation = sp.slope.getDeviation();

						// The offset lines sit deviation*dif1 and deviation*dif2 from the centre
						// in scale space before toPrice and the scaler map them to pixels. E.g.
						// centre 100, deviation 2 and dif1 1.5 give 103 on a plain scale.
						pp[0] = new Point(screenPoints[0][0], (int)ww.scaler.PriceToValue(toPrice(sp.dataValues[0][1] + deviation * sp.dif1)));
						pp[1] = new Point(screenPoints[1][0], (int)ww.scaler.PriceToValue(toPrice(sp.dataValues[1][1] + deviation * sp.dif1)));

						pp[2] = new Point(screenPoints[0][0], (int)ww.scaler.PriceToValue(toPrice(sp.dataValues[0][1])));
						pp[3] = new Point(screenPoints[1][0], (int)ww.scaler.PriceToValue(toPrice(sp.dataValues[1][1])));

						pp[4] = new Point(screenPoints[0][0], (int)ww.scaler.PriceToValue(toPrice(sp.dataValues[0][1] + deviation * sp.dif2)));
						pp[5] = new Point(screenPoints[1][0], (int)ww.scaler.PriceToValue(toPrice(sp.dataValues[1][1] + deviation * sp.dif2)));
					}

					gr.DrawLine(dc.BorderPen, pp[2], pp[3]);
					gr.DrawLine(sp.penDifference_top, pp[0], pp[1]);
					gr.DrawLine(sp.penDifference_bottom, pp[4], pp[5]);

					// The upper band fills between the top and centre lines, the lower band
					// between the centre and bottom lines.
					gr.FillPolygon(sp.channelFillBrush, new Point[] { pp[0], pp[1], pp[3], pp[2] });
					gr.FillPolygon(sp.channelFillBrushB, new Point[] { pp[2], pp[3], pp[5], pp[4] });
				}
			}

			// The anchor-to-anchor line is drawn in every case, with or without a fit.
			gr.DrawLine(dc.BorderPen, screenPoints[0][0], screenPoints[0][1], screenPoints[1][0], screenPoints[1][1]);
			base.Draw(gr, ww, param);
		}


		#region Обработка выделения.
		/// <summary>
		/// Ending a drag marks the channel for a refit on the next Draw.
		/// </summary>
		public override void ProcessMoveFinish()
		{
			base.ProcessMoveFinish();
			((ChartTools2.RegressionChannelTool)dc).drawLine = true;
		}

		public override void OnFinishCreationTool()
		{
			base.OnFinishCreationTool();
			((ChartTools2.RegressionChannelTool)dc).drawLine = true;
		}
		#endregion
	}
}
