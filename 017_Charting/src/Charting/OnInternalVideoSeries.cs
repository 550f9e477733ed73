/*
 * Three chart series that map display positions to bars of a chart host. LimitedSeries walks back
 * from the newest bar over at most 2001 bars and groups them into runs split by gap markers.
 * ExtraDataSeries answers value queries from a dictionary of forecast bars when one exists for the
 * mapped bar, and FlushCachedData copies those bars into the host's bars. LinkedSeries copies a
 * parent series' slot list and points each slot at its own bar with the same time, or marks it
 * with a negative index when none matches, so the parent's indices must be current before it
 * recalculates.
 */
using System;
using System.Collections.Generic;
using CashItem = Charting3.ChartHost;
using BarItem = Charting3.BaseInterval;

namespace Charting
{
	public class LimitedSeries : ChartSeries2
	{
		public LimitedSeries(CashItem newCashItem, DateTime from, DateTime to, CashItemSettings settings) : base(newCashItem, from, to, settings, RangeKind.CalcMode10High, true, null, false) { }

		public override void RecalcIndices()
		{
			try
			{
				// The walk runs from the newest bar to the oldest, so positions count from the
				// newest bar, and previousBar is always the newer neighbour.
				BarItem previousBar = null;
				List<BarItem> bars = CashItem_self.b;
				List<ChartBar> points = new List<ChartBar>();
				List<int> indices = new List<int>();
				int count = CashItem_self.Count;
				int processed = 0;
				ChartBar point = null;
				int position = 0;
				double lastTime = 0.0;
				double firstValue = 0.0;
				for (int index = count - 1; index >= 0; index--)
				{
					var bar = bars[index];
					var time = CashItem_self[index, 0];
					// The check runs on each bar, so firstValue comes from the newest bar whose
					// field 7 is non-zero.
					if (firstValue == 0.0)
					{
						firstValue = CashItem_self[index, 7];
					}
					lastTime = time;
					// A gap point is inserted when the previous, newer bar's field is greater than
					// this bar's, and only when IntervalSizeInTicks is non-zero; setting point to null then makes
					// the next bar open a new point.
					if (previousBar != null && ((previousBar.LeftTicks > bar.RightTicks)
						&& IntervalSizeInTicks != 0L))
					{
						point = new ChartBar(position, bar.RightTicks);
						point.IsGap = true;
						points.Add(point);
						point = null;
					}
					// A point spans a run of adjacent bars: the first bar opens it, and each later
					// bar moves its ToIndex and FromInterval to that bar.
					if (point == null)
					{
						point = new ChartBar(position, (long)time);
						points.Add(point);
					}
					else
					{
						point.ToIndex = position;
						point.FromInterval = (long)time;
					}
					indices.Add(index);
					position++;
					processed++;
					previousBar = bar;
					// processed is tested after its increment, so the walk stops after 2001 bars.
					if (processed > 2000)
					{
						break;
					}
				}
				// Flips ToIndex from newest-first to oldest-first counting to match the reversed
				// lists; with 10 indices, ToIndex 9 becomes 0.
				for (int i = 0; i < points.Count; i++)
				{
					points[i].ToIndex = indices.Count - points[i].ToIndex - 1;
				}
				indices.Reverse();
				// Results are stored only after both loops finish, so an exception caught below
				// leaves the previous indices and profiles untouched.
				barsIndices = indices;
				BarsMinTime = (long)lastTime;
				BarsTime = (long)firstValue;
				points.Reverse();
				Profiles = points;
			}
			catch
			{
				return;
			}
		}

		public override void RecalcIndicesSmart()
		{
			RecalcIndices();
		}
    }

	public partial class ExtraDataSeries : ChartSeries2
	{
		public ExtraDataSeries(CashItem newCashItem, DateTime from, DateTime to, CashItemSettings settings, RangeKind customRange) : base(newCashItem, from, to, settings, customRange, true, null, false)
		{
			ForecastBars = new Dictionary<int, BarItem>();
		}

		public override double GetValue(int index, int level)
		{
			if (level == 0)
			{
				return base.GetValue(index, level);
			}
			// ForecastBars is keyed by the index GetIndex returns in Period mode, not by the
			// display position.
			int barIndex = GetIndex(index, CompareMode.Period);
			if (ForecastBars.ContainsKey(barIndex) == true)
			{
				// An empty forecast bar yields 0 at every non-zero level and skips scaling.
				if (ForecastBars[barIndex].IsEmpty == true)
				{
					return 0;
				}
				double value = 0;
				// A level outside 1 to 4 leaves value at 0, which is still passed through the log
				// scaling below.
				switch (level)
				{
					case 1:
						value = ForecastBars[barIndex].GetData(0);
						break;
					case 3:
						value = ForecastBars[barIndex].GetData(1);
						break;
					case 4:
						value = ForecastBars[barIndex].GetData(2);
						break;
					case 2:
						value = ForecastBars[barIndex].GetData(3);
						break;
				}
				switch (Settings.ScaleType)
				{
					case DataMode.Log:
						value = Settings.LogScale.ToScale(value);
						break;
					case DataMode.Log2:
						value = Settings.InverseLogScale.ToScale(value);
						break;
				}
				return value;
			}
			return base.GetValue(index, level);
		}

		internal void FlushCachedData()
		{
			// An exception stops the loop silently; bars already written keep their new data.
			try
			{
				if (ForecastBars.Count > 0)
				{
					foreach (var key in ForecastBars.Keys)
					{
						// Only keys above zero are written back, so a forecast bar stored under
						// index 0 is never copied.
						if (key > 0)
						{
							// With Period 0 only the first two data fields are copied; otherwise
							// four fields are written in a reordered layout.
							if (CashItem_self.Period == 0)
							{
								CashItem_self.b[key].SetData(0, ForecastBars[key].GetData(0));
								CashItem_self.b[key].SetData(1, ForecastBars[key].GetData(1));
							}
							else
							{
								CashItem_self.b[key].SetData(0, ForecastBars[key].GetData(0));
								CashItem_self.b[key].SetData(2, ForecastBars[key].GetData(1));
								CashItem_self.b[key].SetData(3, ForecastBars[key].GetData(2));
								CashItem_self.b[key].SetData(1, ForecastBars[key].GetData(3));
							}
						}
					}
				}
			}
			catch
			{
				return;
			}
		}

        #region Fields

        protected internal Dictionary<int, BarItem> ForecastBars;

        #endregion
    }

	public class LinkedSeries : ChartSeries2
	{
		internal ChartSeries2 parentSeries;

		public LinkedSeries(CashItem newCashItem, DateTime from, DateTime to, CashItemSettings settings, ChartSeries2 ParentSeries) : base(newCashItem, from, to, settings, RangeKind.None, true, null, false)
		{
			// The parent is stored before RecalcIndices runs, because that method returns at once
			// while parentSeries is null.
			parentSeries = ParentSeries;
			RecalcIndices();
		}

		public override void RecalcIndices()
		{
			if (parentSeries == null)
			{
				return;
			}
			List<int> indices = new List<int>();
			List<long> missingTimes = new List<long>();
			missingTimes.Add(0);
			if (parentSeries.useBarsIntervalFromServer == true && CashItem_self.Period != 0)
			{
				// Slots are filled from the last backwards, each with the next lower own bar
				// index; a slot is set to -1 as soon as that index drops below zero.
				indices = new List<int>(parentSeries.barsIndices.ToArray());
				int barIndex = CashItem_self.Count - 1;
				for (int i = indices.Count - 1; i >= 0; i--)
				{
					indices[i] = barIndex;
					barIndex--;
					if(barIndex < 0)
					{
						indices[i] = -1;
					}
				}
			}
			else
			{
				indices = new List<int>(parentSeries.barsIndices.ToArray());
				// The scan starts at the host bar found for the parent's oldest time, clamped to 0
				// when not found.
				int cnt = CashItem_self.FindIntervalBE(parentSeries.BarsMinTime);
				if (cnt < 0)
				{
					cnt = 0;
				}
				long fixTimeSpan = TimeSpan.TicksPerDay;
				int All = 1;
				for (int i = 0; i < indices.Count; i++)
				{
					parentSeries.GetIndex(i, CompareMode.Period);
					long parentTime = (long)parentSeries.GetValue(i, 0);
					long barTime = (long)CashItem_self[cnt, 0];
					// When ebt is set, both times are shifted by half of IntervalSizeInTicks and cut down to the
					// start of their day before comparing. For example, with IntervalSizeInTicks equal to 12
					// hours, a bar at 18:00 moves to 24:00 and is compared as the next day.
					if (ebt == true)
					{
						long av = (parentTime + parentTime + IntervalSizeInTicks) / 2;
						parentTime = av - (av % fixTimeSpan);
						long barAv = (barTime + barTime + IntervalSizeInTicks) / 2;
						barTime = barAv - (barAv % fixTimeSpan);
					}
					if (barTime < parentTime)
					{
						while (cnt < CashItem_self.Count)
						{
							cnt++;
							barTime = (long)CashItem_self[cnt, 0];
							if (ebt == true)
							{
								long nextAv = (barTime + barTime + IntervalSizeInTicks) / 2;
								barTime = nextAv - (nextAv % fixTimeSpan);
							}
							if (barTime >= parentTime)
							{
								break;
							}
						}
					}
					if (barTime == parentTime)
					{
						indices[i] = cnt;
						// cnt moves past a matched bar so it cannot be matched to a second parent
						// slot.
						cnt++;
					}
					else
					{
						// Misses get -1, -2, and so on, and each time is appended to missingTimes,
						// whose leading 0 makes index -k refer to missingTimes[k]; the second miss
						// gets -2 and its time sits at missingTimes[2].
						indices[i] = -All;
						missingTimes.Add((long)parentSeries.GetValue(i, 0));
						All++;
					}
				}
			}
			barsIndices = indices;
			intervalsIndices = missingTimes;
		}

		public override void RecalcIndicesSmart()
		{
			RecalcIndices();
		}

        #region Fields

        protected internal bool ebt;

        #endregion
    }
}
