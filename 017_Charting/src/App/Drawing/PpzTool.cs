/*
 * Finds and draws price zones between the tool's two time points. Draw recomputes through
 * CalculateZones only when IsReady is set. ProcessMoveFinish and OnFinishCreationTool set it and
 * CalculateZones clears it, so the work runs once per move or creation. CalculateZones groups
 * swing points of the main series that lie within half a zone height of a group's running average,
 * prunes each group with FilterControlPoints and, for TopBottomPatternTool, drops broken zones.
 * Draw fills one rectangle per remaining zone and shows a localized message for incorrect data or
 * no zones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartStyles;
using ChartTools;
using ChartTools2;
using Charting;

namespace App.Drawing
{
	public partial class PpzTool : VerticalLinesTool
	{
		public PpzTool(DrawingTool tool)
			: base(tool)
		{
			BilletCount = 1;
		}
		
		private void CalculateZones(Graphics gr, ChartWindow ww, DrawParams param, PriceProjectionZoneTool tool, global::Trading.Orders.IInstrument inst)
		{
			tool.IsReady = false;
			tool.HasIncorrectData = false;
			tool.IsCalculated = true;
			
			// num is the zone height and num2 the price action threshold, both in price units via
			// PointSize. The bar range is rounded inward: the ceiling of the start and the floor
			// of the end.
			double num = tool.ZoneHeight * inst.PointSize;
			double num2 = tool.PriceAction * inst.PointSize;
			double a = Math.Min(tool.ValuePoints[0][0], tool.ValuePoints[1][0]);
			double a2 = Math.Max(tool.ValuePoints[0][0], tool.ValuePoints[1][0]);
			int num3 = (int)Math.Ceiling(ww.Scale.TimeToBar((decimal)a));
			int n = (int)Math.Floor(ww.Scale.TimeToBar((decimal)a2));
			// The swing window is forced odd: 4 becomes 3, and 5 stays 5.
			int num4 = ((tool.SwingWindow % 2 != 0) ? tool.SwingWindow : (tool.SwingWindow - 1));
			ChartSeries2 mainCashItemSeries = (ChartSeries2)param.SeriesRenderer.Series;
			List<ChartPoint> list = new List<ChartPoint>();
			
			if (tool.PriceType == ZonePriceType.Close)
			{
				list = FindSwingPoints(num3, n, num4, mainCashItemSeries, 2, param);
			}
			else
			{
				// For other price types, bottoms come from index 3 and tops from index 4, matching
				// GetPriceIndex. After the stable sort, when a bottom and a top share a bar, the
				// bottom from list2 is kept and the top dropped.
				List<ChartPoint> list2 = (from x in FindSwingPoints(num3, n, num4, mainCashItemSeries, 3, param)
								  where !x.IsTop()
								  select x).ToList();
				List<ChartPoint> list3 = (from x in FindSwingPoints(num3, n, num4, mainCashItemSeries, 4, param)
								  where x.IsTop()
								  select x).ToList();
				list.AddRange(list2);
				list.AddRange(list3);
				list = list.OrderBy((ChartPoint x) => x.getPosition()).GroupBy((ChartPoint x) => x.getPosition()).Select((IGrouping<int, ChartPoint> x) => x.First()).ToList();
			}
			tool.Zones = new List<ZonePointGroup>();
			// Every point except the last seeds its own group, so a later point can belong to
			// several zones. val and val2 track the lowest value seen below the band and the
			// highest seen above it since the seed.
			for (int i = 0; i < list.Count - 1; i++)
			{
				List<ChartPoint> list4 = new List<ChartPoint>();
				list4.Add(list[i]);
				double val = list[i].getVal();
				double val2 = list[i].getVal();
				
				for (int j = i + 1; j < list.Count; j++)
				{
					// The average is recomputed on each pass, so the ±num/2 band drifts as points
					// join.
					double num5 = list4.Average((ChartPoint x) => x.getVal());
					
					if (Math.Abs(list[j].getVal() - num5) <= num / 2.0)
					{
						ChartPoint v = list[j].Clone();
						
						// A joining point counts as a bottom if the point before it was below the
						// band, a top if it was above, and otherwise inherits that point's flags.
						// Price action means the move from the tracked extreme exceeds num2.
						// Example: num 10, average 100 (band 95–105), previous point 90, val 88,
						// num2 12: a value of 103 joins as a bottom with price action, because |88
						// − 103| = 15 > 12.
						if (list[j - 1].getVal() < num5 - num / 2.0)
						{
							v.SetIsTop(false);
							v.SetHasPriceAction(Math.Abs(val - v.getVal()) > num2);
						}
						else
						{
							if (list[j - 1].getVal() > num5 + num / 2.0)
							{
								v.SetIsTop(true);
								v.SetHasPriceAction(Math.Abs(val2 - v.getVal()) > num2);
							}
							else
							{
								v.SetIsTop(list[j - 1].IsTop());
								v.SetHasPriceAction(list[j - 1].HasPriceAction());
							}
						}
						// With IsFixedHeight set, only points in the seed's direction are kept.
						if (!tool.IsFixedHeight || list[i].IsTop() == v.IsTop())
						{
							list4.Add(v);
						}
					}
					else
					{
						if (list[j].getVal() < num5 - num / 2.0)
						{
							val = Math.Min(val, list[j].getVal());
						}
						else
						{
							if (list[j].getVal() > num5 + num / 2.0)
							{
								val2 = Math.Max(val2, list[j].getVal());
							}
						}
					}
				}
				
				if (list4.Count >= tool.MinPoints)
				{
					tool.Zones.Add(new ZonePointGroup(list4));
				}
			}
			
			tool.NoZones = true;
			DataMode dataMode = param.Settings.Converters.ScaleType;
			for (int k = 0; k < tool.Zones.Count; k++)
			{
				FilterControlPoints(mainCashItemSeries, tool, num2, tool.ResponseTime, num, tool.IsFixedHeight, dataMode, tool.Zones[k], tool.PriceType);
			}
			
			if (tool is TopBottomPatternTool)
			{
				FilterBrokenZones(ww, tool, mainCashItemSeries, tool.PriceType, inst);
			}
			
			// An empty result becomes null, which Draw treats as having no zones.
			if (tool.Zones.Count == 0)
			{
				tool.Zones = null;
			}
		}

		
		/// <summary>
		/// Close uses index 2 in both directions; other types use 3 for bottoms and 4 for tops.
		/// </summary>
		private int GetPriceIndex(ZonePriceType priceType, bool direction)
		{
			int result;
			
			if (priceType == ZonePriceType.Close)
			{
				result = 2;
			}
			else
			{
				if (!direction)
				{
					result = 3;
				}
				else
				{
					result = 4;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Removes points from a zone using two tests. Failing points go into list and are removed
		/// after the loop, so the i + 1 lookups still see the original order. The first test marks
		/// a point when the following bars end on the wrong side, reach the next point's bar, or
		/// the point has no price action. The second counts bars on both sides whose value stays
		/// strictly inside the band, and drops the point when the count exceeds responseTime.
		/// </summary>
		public void FilterControlPoints(ChartSeries2 mainCashItemSeries, PriceProjectionZoneTool tool, double priceActionValue, double responseTime, double ppzHeight, bool haveOneDirection, DataMode dataType, ZonePointGroup controlPoints, ZonePriceType priceType)
		{
			double num = controlPoints.GetAverage();
			double num2 = num - ppzHeight / 2.0;
			double num3 = num + ppzHeight / 2.0;
			List<ChartPoint> list = new List<ChartPoint>();
			bool flag = false;
			
			for (int i = 0; i < controlPoints.Points.Count; i++)
			{
				int num4 = GetPriceIndex(priceType, controlPoints.Points[i].IsTop());
				int num5 = controlPoints.Points[i].getPosition() + 1;
				double num6 = 0.0;
				switch (dataType)
				{
				case DataMode.Price:
					num6 = mainCashItemSeries.GetValue(num5, num4) - controlPoints.Points[i].getVal();
					break;
				case DataMode.Yield:
					num6 = mainCashItemSeries.Settings.LogScale.ToScale(mainCashItemSeries.GetValue(num5, num4)) - controlPoints.Points[i].getVal();
					break;
				case DataMode.Spread:
					num6 = mainCashItemSeries.Settings.RelativeScale.ToScale(mainCashItemSeries.GetValue(num5, num4)) - controlPoints.Points[i].getVal();
					break;
				}
				
				// Each pass reads the bar at num5 before advancing it, so on exit num6 belongs to
				// the bar just before num5. The first pass rereads the bar that was already read
				// above.
				while (Math.Abs(num6) < priceActionValue && ((controlPoints.Points[i].IsTop() && num6 >= 0.0) || (!controlPoints.Points[i].IsTop() && num6 <= 0.0)) && (i == controlPoints.Points.Count - 1 || num5 != controlPoints.Points[i + 1].getPosition()))
				{
					switch (dataType)
					{
					case DataMode.Price:
						num6 = mainCashItemSeries.GetValue(num5, num4) - controlPoints.Points[i].getVal();
						break;
					case DataMode.Yield:
						num6 = mainCashItemSeries.Settings.LogScale.ToScale(mainCashItemSeries.GetValue(num5, num4)) - controlPoints.Points[i].getVal();
						break;
					case DataMode.Spread:
						num6 = mainCashItemSeries.Settings.RelativeScale.ToScale(mainCashItemSeries.GetValue(num5, num4)) - controlPoints.Points[i].getVal();
						break;
					}
					
					num5++;
				}
				
				if ((controlPoints.Points[i].IsTop() && num6 <= 0.0) || (!controlPoints.Points[i].IsTop() && num6 >= 0.0) || (i != controlPoints.Points.Count - 1 && num5 == controlPoints.Points[i + 1].getPosition()) || !controlPoints.Points[i].HasPriceAction())
				{
					flag = true;
					list.Add(controlPoints.Points[i]);
				}
				
				// flag is never reset, so once any point fails the first test, all later points
				// skip the second test when haveOneDirection is set.
				int num7 = 0;
				if (!flag || !haveOneDirection)
				{
					num5 = controlPoints.Points[i].getPosition() - 1;
					double num8 = 0.0;
					switch (dataType)
					{
					case DataMode.Price:
						num8 = mainCashItemSeries.GetValue(num5, num4);
						break;
					case DataMode.Yield:
						num8 = mainCashItemSeries.Settings.LogScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
						break;
					case DataMode.Spread:
						num8 = mainCashItemSeries.Settings.RelativeScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
						break;
					}
					
					while (num8 < num3 && num8 > num2)
					{
						switch (dataType)
						{
						case DataMode.Price:
							num8 = mainCashItemSeries.GetValue(num5, num4);
							break;
						case DataMode.Yield:
							num8 = mainCashItemSeries.Settings.LogScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
							break;
						case DataMode.Spread:
							num8 = mainCashItemSeries.Settings.RelativeScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
							break;
						}
						
						num5--;
						
						// Reaching bar 0 ends the backward scan and marks the tool's data as
						// incorrect.
						if (num5 <= 0)
						{
							tool.HasIncorrectData = true;
							break;
						}
					}
					
					num7 = controlPoints.Points[i].getPosition() - 1 - num5;
					num5 = controlPoints.Points[i].getPosition() + 1;
					double num9 = 0.0;
					switch (dataType)
					{
					case DataMode.Price:
						num9 = mainCashItemSeries.GetValue(num5, num4);
						break;
					case DataMode.Yield:
						num9 = mainCashItemSeries.Settings.LogScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
						break;
					case DataMode.Spread:
						num9 = mainCashItemSeries.Settings.RelativeScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
						break;
					}
					
					while (num9 < num3 && num9 > num2)
					{
						switch (dataType)
						{
						case DataMode.Price:
							num9 = mainCashItemSeries.GetValue(num5, num4);
							break;
						case DataMode.Yield:
							num9 = mainCashItemSeries.Settings.LogScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
							break;
						case DataMode.Spread:
							num9 = mainCashItemSeries.Settings.RelativeScale.ToScale(mainCashItemSeries.GetValue(num5, num4));
							break;
						}
						
						num5++;
						
						if (num5 >= mainCashItemSeries.CashItem.b.Count)
						{
							break;
						}
					}
					
					// Example at position 50: bars 49 and 48 are inside the band and 47 is
					// outside, so the backward scan exits at num5 = 46, giving 3. Forward, 51 and
					// 52 are inside and 53 outside, so the scan exits at 54 and adds 4, for a
					// total of 7, which exceeds a responseTime of 5.
					num7 += num5 - controlPoints.Points[i].getPosition();
					if (num7 > responseTime)
					{
						list.Add(controlPoints.Points[i]);
					}
				}
			}
			
			foreach (ChartPoint item in list)
			{
				controlPoints.Points.Remove(item);
			}
		}
		
		/// <summary>
		/// Keeps only zones with at least MinPoints whose bars never cross the far edge, checking
		/// from the rounded-up start to just before the rounded-down end. A top zone breaks on a
		/// value below its lower edge, a bottom zone on one above its upper edge. Bars without an
		/// exact index are skipped, and the first point's direction decides both the price index
		/// and the test.
		/// </summary>
		private void FilterBrokenZones(ChartWindow ww, PriceProjectionZoneTool tool, ChartSeries2 mainCashItemSeries, ZonePriceType priceType, global::Trading.Orders.IInstrument inst)
		{
			List<ZonePointGroup> list = new List<ZonePointGroup>();
			
			for (int i = 0; i < tool.Zones.Count; i++)
			{
				if (tool.Zones[i].Points.Count >= tool.MinPoints)
				{
					int num = (int)Math.Ceiling(ww.Scale.TimeToBar((decimal)tool.Zones[i].GetStart()));
					int num2 = (int)Math.Floor(ww.Scale.TimeToBar((decimal)tool.Zones[i].GetEnd()));
					double gpd = tool.Zones[i].GetAverage();
					double val = gpd + tool.ZoneHeight * inst.PointSize / 2.0;
					double val2 = gpd - tool.ZoneHeight * inst.PointSize / 2.0;
					bool flag = true;
					
					for (int j = num; j < num2; j++)
					{
						
						if (mainCashItemSeries.GetIndex(j, CompareMode.Exact) >= 0)
						{
							double value = mainCashItemSeries.GetValue(j, GetPriceIndex(priceType, tool.Zones[i].Points[0].IsTop()));
							if (tool.Zones[i].Points[0].IsTop() && value < val2)
							{
								flag = false;
								break;
							}
							
							if (!tool.Zones[i].Points[0].IsTop() && value > val)
							{
								flag = false;
								break;
							}
						}
					}
					if (flag)
					{
						list.Add(tool.Zones[i]);
					}
				}
			}
			tool.Zones = list;
		}
		
		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			// The empty catch swallows every exception, so a failure leaves whatever was already
			// drawn and shows no message.
			try{
			PriceProjectionZoneTool tool = Tool as PriceProjectionZoneTool;
			global::Trading.Orders.IInstrument byDescription = UserSession.Current.GetInstrumentCache().FindInstrument(Tool.Instrument);
			
			// Without a zone tool or a known instrument nothing is drawn, not even the base lines.
			if (tool == null || byDescription == null)
			{
				return;
			}
			
			if (tool.IsReady)
			{
				CalculateZones(gr, ww, param, tool, byDescription);
			}
			
			ChartSeries2 mainCashItemSeries = (ChartSeries2)param.SeriesRenderer.Series;
			
			if (tool.Zones == null)
			{
				base.Draw(gr, ww, param);
				if (tool.IsCalculated)
				{
					DrawMessage(gr, ww, tool);
				}
				return;
			}
			
			for (int i = 0; i < tool.Zones.Count; i++)
			{
				// Filtering can leave a zone below MinPoints, and such zones are skipped.
				if (tool.Zones[i].Points.Count < tool.MinPoints){
					continue;
				}
				
				int num = (int)ww.Scale.TimeToPixel((decimal)tool.Zones[i].GetStart(), null);
				int num2 = (int)ww.Scale.TimeToPixel((decimal)tool.Zones[i].GetEnd(), null);
				double num3 = tool.Zones[i].GetAverage();
				int num4 = 0;
				int num5 = 0;
				
				ChartSeries2 mainSeries = (ChartSeries2)param.SeriesRenderer.Series;
				DataMode chartPointType = param.Settings.Converters.ScaleType;
				
				// For Yield and Spread, the edges are converted back with FromScale before they
				// become pixel rows; num4 is the upper edge and num5 the lower.
				switch (chartPointType)
				{
				case DataMode.Price:
					num4 = (int)ww.Scale.PriceToValue(num3 + tool.ZoneHeight * byDescription.PointSize / 2.0);
					num5 = (int)ww.Scale.PriceToValue(num3 - tool.ZoneHeight * byDescription.PointSize / 2.0);
					break;
				case DataMode.Yield:
					num4 = (int)ww.Scale.PriceToValue(mainSeries.Settings.LogScale.FromScale(num3 + tool.ZoneHeight * byDescription.PointSize / 2.0));
					num5 = (int)ww.Scale.PriceToValue(mainSeries.Settings.LogScale.FromScale(num3 - tool.ZoneHeight * byDescription.PointSize / 2.0));
					break;
				case DataMode.Spread:
					num4 = (int)ww.Scale.PriceToValue(mainSeries.Settings.RelativeScale.FromScale(num3 + tool.ZoneHeight * byDescription.PointSize / 2.0));
					num5 = (int)ww.Scale.PriceToValue(mainSeries.Settings.RelativeScale.FromScale(num3 - tool.ZoneHeight * byDescription.PointSize / 2.0));
					break;
				}
				
				Brush brush = tool.FillBrush3;
				// TopBottomPatternTool uses FillBrush4 for every zone when the height is not
				// fixed, and otherwise only for top zones.
				if ((!tool.IsFixedHeight || tool.Zones[i].Points[0].IsTop()) && tool is TopBottomPatternTool)
				{
					brush = (tool as TopBottomPatternTool).FillBrush4;
				}
				gr.FillRectangle(brush, num, num4, num2 - num, Math.Abs(num5 - num4));
				tool.NoZones = false;
				
				if (tool.ShowPoints)
				{
					for (int j = 0; j < tool.Zones[i].Points.Count; j++)
					{
						double num6 = 0.0;
						
						switch (chartPointType)
						{
						case DataMode.Price:
							num6 = tool.Zones[i].Points[j].getVal();
							break;
						case DataMode.Yield:
							num6 = mainSeries.Settings.LogScale.FromScale(tool.Zones[i].Points[j].getVal());
							break;
						case DataMode.Spread:
							num6 = mainSeries.Settings.RelativeScale.FromScale(tool.Zones[i].Points[j].getVal());
							break;
						}
						
						gr.FillEllipse(new SolidBrush(tool.Color), (int)ww.Scale.TimeToPixel((decimal)tool.Zones[i].Points[j].getPosition(), null) - 3, (int)ww.Scale.PriceToValue(num6) - 3, 6, 6);
					}
				}
			}
			DrawMessage(gr, ww, tool);
			base.Draw(gr, ww, param);
}catch{}
		}
		
		/// <summary>
		/// The incorrect-data message takes priority over the no-zones message. Either one is drawn
		/// rotated, centered between the two screen points at mid-height, and its bounds go to
		/// TextBounds[0].
		/// </summary>
		private void DrawMessage(Graphics gr, ChartWindow ww, PriceProjectionZoneTool tool)
		{
			if (tool.HasIncorrectData)
			{
				int x = ScreenPoints[0][0] + (ScreenPoints[1][0] - ScreenPoints[0][0]) / 2 - (int)gr.MeasureString(incorrectDataText, tool.TextFont).Width / 2;
				int y = ww.ClientRectangle.Height / 2;
				TextBounds[0] = DrawRotatedText(gr, incorrectDataText, tool.TextFont, new System.Drawing.Point(x, y));
				return;
			}
			if (tool.NoZones)
			{
				int x2 = ScreenPoints[0][0] + (ScreenPoints[1][0] - ScreenPoints[0][0]) / 2 - (int)gr.MeasureString(noZonesText, tool.TextFont).Width / 2;
				int y2 = ww.ClientRectangle.Height / 2;
				TextBounds[0] = DrawRotatedText(gr, noZonesText, tool.TextFont, new System.Drawing.Point(x2, y2));
			}
		}
		
		/// <summary>
		/// Marks the tool ready so the next Draw recalculates the zones for the moved points.
		/// </summary>
		public override void ProcessMoveFinish()
		{
			base.ProcessMoveFinish();
			PriceProjectionZoneTool tool = Tool as PriceProjectionZoneTool;
			
			if (tool != null)
			{
				tool.IsReady = true;
			}
		}
		
		public override void OnFinishCreationTool()
		{
			base.OnFinishCreationTool();
			(Tool as PriceProjectionZoneTool).IsReady = true;
		}
		
		public override void Localize()
		{
			base.Localize();
			incorrectDataText = Localization2.Translate("chart.ppz.incorrectData");
			noZonesText = Localization2.Translate("chart.ppz.noPPZ");
		}

        #region Fields

        /// <summary>
        /// These are the texts DrawMessage shows, filled in by Localize.
        /// </summary>
        protected internal string incorrectDataText;
        protected internal string noZonesText;

        #endregion
    }
}
