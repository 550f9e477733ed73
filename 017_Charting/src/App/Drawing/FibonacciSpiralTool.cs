/*
 * Builds a spiral of eleven quarter-circle arcs from two anchor points and draws it as a smooth
 * curve. CalculateSpiralPoints derives the size and orientation from the screen distance and
 * direction between the anchors. CalculateArc samples each arc and converts the samples to time
 * and value pairs. UpdateAdditionalPoints writes those pairs into the tool's points after the
 * first two and refreshes the screen points. DrawSpiral draws CurvePoints and, in the drag state
 * it checks, a freshly computed preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChartTools;
using Charting;

namespace App.Drawing
{
	public partial class FibonacciSpiralTool : PolylineTool
	{
		public FibonacciSpiralTool(DrawingTool dcTool)
			: base(dcTool)
		{
		}

		protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
		{
			DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[1][0], ScreenPoints[1][1], Tool.Ray);
		}

		protected override void DrawSelection(Graphics gr, ChartWindow ww)
		{
			if (IsPointerOnDrawing())
			{
				DrawSpiral(gr, ww, true);
			}
			DrawAllPoints(gr, ww);
		}

		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			// Caches the series so the preview in DrawSpiral converts samples with the same scale.
			series = param.SeriesRenderer.Series as ChartSeries2;
			DrawSpiral(gr, ww, false);
			base.Draw(gr, ww, param);
		}

		private void DrawSpiral(Graphics gr, ChartWindow ww, bool highlight)
		{
			Pen pen = ((!highlight) ? Tool.BorderPen : Tool.HoverPen2);
			// Nothing is drawn until CurvePoints exists, and that includes the preview.
			if (CurvePoints == null)
			{
				return;
			}
			// With a point index set and the left button not held, the spiral is recomputed from
			// the current anchors and drawn with the hover pen, provided it has more than four
			// points.
			if (DragState.PointIndex >= 0 && Control.MouseButtons != MouseButtons.Left)
			{
				List<double[]> spiral = CalculateSpiralPoints(ww, series);
				List<Point> spiralPoints = new List<Point>();
				for (int i = 0; i < spiral.Count; i++)
				{
					spiralPoints.Add(new Point((int)ww.Mapper.TimeToPixel((decimal)spiral[i][0], null), (int)ww.Mapper.PriceToValue(spiral[i][1])));
				}
				Pen hoverPen = Tool.HoverPen2;
				if (spiralPoints.Count > 4)
				{
					if (highlight)
					{
						gr.DrawCurve(Tool.HandlePen, spiralPoints.ToArray());
					}
					gr.DrawCurve(hoverPen, spiralPoints.ToArray());
				}
			}
			PointF[] curve = CurvePoints.ToArray();
			// The stored curve is drawn only when its first point lies within ±999999999 on both
			// axes and the curve has more than two points. When highlighted, the handle pen is
			// drawn first and the normal pen over it.
			if (!(CurvePoints[0].X >= 999999999.0) && !(CurvePoints[0].Y >= 999999999.0) && !(CurvePoints[0].X <= -999999999.0) && !(CurvePoints[0].Y <= -999999999.0) && curve.Length > 2)
			{
				if (highlight)
				{
					gr.DrawCurve(Tool.HandlePen, curve);
				}
				gr.DrawCurve(pen, curve);
			}
		}

		internal override void UpdateAdditionalPoints(ChartWindow ww, int movePointNo, ChartSeries2 cashItemSeries = null)
		{
			// The first refresh, limited to the anchor level, gives CalculateSpiralPoints current
			// anchor screen positions; the second refresh maps the newly written points.
			UpdateScreenPointsALL(ww, cashItemSeries, onlyPointLevel: true);
			List<double[]> spiral = CalculateSpiralPoints(ww, cashItemSeries);
			double[][] points = Tool.ClonePoints();
			// Copies only as many samples as the cloned array has slots after the two anchors.
			// Extra samples are dropped, and unused slots keep their old values.
			for (int i = 0; i < spiral.Count && points.Length > 2 + i; i++)
			{
				points[2 + i] = spiral[i];
			}
			Tool.Points = points;
			UpdateScreenPointsALL(ww, cashItemSeries, onlyPointLevel: false);
		}

		private List<double[]> CalculateSpiralPoints(ChartWindow ww, ChartSeries2 cashItemSeries)
		{
			List<double[]> list = new List<double[]>();
			double dy = ScreenPoints[1][1] - ScreenPoints[0][1];
			double dx = ScreenPoints[1][0] - ScreenPoints[0][0];
			// Coincident anchors give an empty list.
			if (dy == 0.0 && dx == 0.0)
			{
				return list;
			}
			// unit is the anchor distance divided by 8.412. The arcs have radius unit times 1, 2,
			// 3, 5, 8, 13, 21, 34, 55, 89 and 144, each value the sum of the two before it.
			double unit = Math.Sqrt(dx * dx + dy * dy);
			unit /= 8.412;
			if (unit == 0.0)
			{
				return list;
			}
			double x = ScreenPoints[0][0];
			double y = ScreenPoints[0][1];
			bool toRight = ScreenPoints[0][0] < ScreenPoints[1][0];
			// For a leftward spiral the rotation comes from dy over |dx|, plus a quarter turn. A
			// vertical pair gives ±π/2, because Atan of an infinite ratio returns that.
			double rotation = Math.Atan(dy / Math.Abs(dx));
			if (!toRight)
			{
				rotation += Math.PI / 2.0;
			}
			double offsetA = unit * Math.Sin(rotation);
			double offsetB = unit * Math.Cos(rotation);
			double fromAngle = -2.0 * rotation;
			double toAngle = 0.0;
			// The sampling step shrinks as AdditionalPointsCount grows. It is negative here, so
			// arcs turn with decreasing angle; the rightward branch flips it together with the
			// quarter turn.
			double step = -17.27875959474386 / (double)Tool.AdditionalPointsCount - 1E-07;
			double quarter = -Math.PI / 2.0;
			// A rightward spiral mirrors the offsets and turn direction and starts at 2·rotation +
			// π. It takes its rotation from dx over dy instead, adding π when the second anchor is
			// above the first.
			if (toRight)
			{
				offsetA *= -1.0;
				offsetB *= -1.0;
				step *= -1.0;
				quarter *= -1.0;
				fromAngle *= -1.0;
				fromAngle += 2.0 * quarter;
				rotation = Math.Atan(dx / dy);
				if (dy < 0.0)
				{
					rotation += Math.PI;
				}
			}
			toAngle = fromAngle + quarter;
			// The first center is the first anchor offset by one unit along the (offsetA, offsetB)
			// direction, with the axes swapped between the two branches.
			if (!toRight)
			{
				x = ScreenPoints[0][0] - offsetB;
				y = ScreenPoints[0][1] + offsetA;
			}
			else
			{
				x = ScreenPoints[0][0] + offsetA;
				y = ScreenPoints[0][1] - offsetB;
			}
			list.AddRange(CalculateArc(x, y, rotation, unit, fromAngle, toAngle, step, ww, cashItemSeries));
			// Between arcs the center moves by the difference of the two radii it joins; for
			// example, going from radius 5 to radius 8 moves it by 3 units. The moves cycle
			// through four directions built from offsetA and offsetB, and each arc starts at the
			// angle where the previous one ended.
			if (!toRight)
			{
				x += offsetA;
				y += offsetB;
			}
			else
			{
				x += offsetB;
				y += offsetA;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 2.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x += offsetB;
				y -= offsetA;
			}
			else
			{
				x -= offsetA;
				y += offsetB;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 3.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x -= 2.0 * offsetA;
				y -= 2.0 * offsetB;
			}
			else
			{
				x -= 2.0 * offsetB;
				y -= 2.0 * offsetA;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 5.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x -= 3.0 * offsetB;
				y += 3.0 * offsetA;
			}
			else
			{
				x += 3.0 * offsetA;
				y -= 3.0 * offsetB;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 8.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x += 5.0 * offsetA;
				y += 5.0 * offsetB;
			}
			else
			{
				x += 5.0 * offsetB;
				y += 5.0 * offsetA;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 13.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x += 8.0 * offsetB;
				y -= 8.0 * offsetA;
			}
			else
			{
				x -= 8.0 * offsetA;
				y += 8.0 * offsetB;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 21.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x -= 13.0 * offsetA;
				y -= 13.0 * offsetB;
			}
			else
			{
				x -= 13.0 * offsetB;
				y -= 13.0 * offsetA;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 34.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x -= 21.0 * offsetB;
				y += 21.0 * offsetA;
			}
			else
			{
				x += 21.0 * offsetA;
				y -= 21.0 * offsetB;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 55.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x += 34.0 * offsetA;
				y += 34.0 * offsetB;
			}
			else
			{
				x += 34.0 * offsetB;
				y += 34.0 * offsetA;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 89.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			if (!toRight)
			{
				x += 55.0 * offsetB;
				y -= 55.0 * offsetA;
			}
			else
			{
				x -= 55.0 * offsetA;
				y += 55.0 * offsetB;
			}
			fromAngle = toAngle;
			toAngle = fromAngle + quarter;
			list.AddRange(CalculateArc(x, y, rotation, 144.0 * unit, fromAngle, toAngle, step, ww, cashItemSeries));
			return list;
		}

		/// <summary>
		/// Samples angles from fromAngle toward toAngle, stopping before toAngle, and returns them
		/// as time and value pairs. A zero increment returns an empty list, since the loop could
		/// never advance.
		/// </summary>
		private List<double[]> CalculateArc(double centerX, double centerY, double w, double radius, double fromAngle, double toAngle, double increment, ChartWindow ww, ChartSeries2 cashItemSeries)
		{
			List<double[]> list = new List<double[]>();
			double radiusX = radius;
			double radiusY = radius;
			if (increment == 0.0)
			{
				return list;
			}
			for (double angle = fromAngle; (increment < 0.0 && angle > toAngle) || (increment > 0.0 && angle < toAngle); angle += increment)
			{
				// By the angle-addition formulas these are radius times the cosine and sine of
				// angle + w, so each point is the circle point turned by w about the center.
				double offsetX = radiusX * Math.Cos(angle) * Math.Cos(w) - radiusY * Math.Sin(angle) * Math.Sin(w);
				double offsetY = radiusY * Math.Cos(w) * Math.Sin(angle) + radiusX * Math.Cos(angle) * Math.Sin(w);
				// The X sample becomes a time via PixelToTime. The Y sample goes through
				// Mapper.PriceToPixel and then, for a logarithmic or percent series, through that
				// series' FromScale. A null series takes the plain branch.
				if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == DataMode.Logarithmic)
				{
					list.Add(new double[2]
					{
						(double)ww.Mapper.PixelToTime(offsetX + centerX),
						cashItemSeries.Settings.LogScale.FromScale(ww.Mapper.PriceToPixel(centerY + offsetY))
					});
				}
				else if (cashItemSeries != null && cashItemSeries.Settings.ScaleType == DataMode.Percent)
				{
					list.Add(new double[2]
					{
						(double)ww.Mapper.PixelToTime(offsetX + centerX),
						cashItemSeries.Settings.RelativeScale.FromScale(ww.Mapper.PriceToPixel(centerY + offsetY))
					});
				}
				else
				{
					list.Add(new double[2]
					{
						(double)ww.Mapper.PixelToTime(centerX + offsetX),
						ww.Mapper.PriceToPixel(centerY + offsetY)
					});
				}
			}
			return list;
		}

        #region Fields

        /// <summary>
        /// Series from the most recent Draw, used by the preview.
        /// </summary>
        protected internal ChartSeries2 series;

        #endregion
    }
}
