using System;
using System.Collections.Generic;
using TimeIntervalUtils;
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
				BarItem previousBar = null;
				List<BarItem> bars = ebn.__n4f5d3598856347cabddc51eb();
				List<SeriesPoint> points = new List<SeriesPoint>();
				List<int> indices = new List<int>();
				int count = ebn.Count;
				int processed = 0;
				SeriesPoint point = null;
				int position = 0;
				double lastTime = 0.0;
				double firstValue = 0.0;
				// Walks from the newest bar back and stops after 2001 bars, so only the latest
				// bars are kept.
				for (int index = count - 1; index >= 0; index--)
				{
					var bar = bars[index];
					var time = ebn[index, 0];
					// Keeps the level-7 value of the newest bar whose value is non-zero; a zero
					// value does not count as found.
					if (firstValue == 0.0)
					{
						firstValue = ebn[index, 7];
					}
					lastTime = time;
					// A gap point is inserted when the previous, newer bar's field is greater than
					// this bar's, and only when ebv is non-zero; setting point to null then makes
					// the next bar open a new point.
					if (previousBar != null && ((previousBar.__n84c7c2cddb5073fd3b82c64d > bar.__n3e6a514d26ee1af133a1f235)
						&& ebv != 0L))
					{
						point = new SeriesPoint(position, bar.__n3e6a514d26ee1af133a1f235);
						point.eek = true;
						points.Add(point);
						point = null;
					}
					if (point == null)
					{
						point = new SeriesPoint(position, (long)time);
						points.Add(point);
					}
					else
					{
						point.eej = position;
						point.eei = (long)time;
					}
					indices.Add(index);
					position++;
					processed++;
					previousBar = bar;
					if (processed > 2000)
					{
						break;
					}
				}
				for (int i = 0; i < points.Count; i++)
				{
					// Points were numbered from the newest bar backwards; this flips each position
					// so it counts from the oldest kept bar, matching the reversed index list.
					points[i].eej = indices.Count - points[i].eej - 1;
				}
				indices.Reverse();
				ebp = indices;
				ebx = (long)lastTime;
				eby = (long)firstValue;
				points.Reverse();
				eca = points;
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

        #region Fields

        protected internal List<int> ebp;
        protected internal long ebv;
        protected internal long ebx;
        protected internal long eby;
        protected internal List<SeriesPoint> eca;

        #endregion
    }

	public class ExtraDataSeries : ChartSeries2
	{
		public ExtraDataSeries(CashItem newCashItem, DateTime from, DateTime to, CashItemSettings settings, RangeKind customRange) : base(newCashItem, from, to, settings, customRange, true, null, false)
		{
			eeg = new Dictionary<int, BarItem>();
		}

		public override double GetValue(int index, int level)
		{
			if (level == 0)
			{
				return base.GetValue(index, level);
			}
			// Level 0 always comes from the base data; other levels use the cached bar if one
			// exists for this period index.
			int barIndex = GetIndex(index, CompareMode.Period);
			if (eeg.ContainsKey(barIndex) == true)
			{
				if (eeg[barIndex].IsEmpty == true)
				{
					return 0;
				}
				double value = 0;
				// Levels map to cached slots 1→0, 2→3, 3→1 and 4→2; any other level leaves the
				// value at 0.
				switch (level)
				{
					case 1:
						value = eeg[barIndex].GetData(0);
						break;
					case 3:
						value = eeg[barIndex].GetData(1);
						break;
					case 4:
						value = eeg[barIndex].GetData(2);
						break;
					case 2:
						value = eeg[barIndex].GetData(3);
						break;
				}
				switch (ecc.egw)
				{
					case DataMode.Log:
						value = ecc.egy.__n4cd32d07bbc7153f194c1531(value);
						break;
					case DataMode.Log2:
						value = ecc.egz.__n4cd32d07bbc7153f194c1531(value);
						break;
				}
				return value;
			}
			return base.GetValue(index, level);
		}

		internal void FlushCachedData()
		{
			try
			{
				if (eeg.Count > 0)
				{
					foreach (var key in eeg.Keys)
					{
						// Key 0 is never written back.
						if (key > 0)
						{
							// If that count is zero, only two values are copied; otherwise four
							// values are copied, swapping slots so they match GetValue's level
							// order.
							if (ebn.__nee2f52935c00479a74907091() == 0)
							{
								ebn.__n4f5d3598856347cabddc51eb()[key].SetData(0, eeg[key].GetData(0));
								ebn.__n4f5d3598856347cabddc51eb()[key].SetData(1, eeg[key].GetData(1));
							}
							else
							{
								ebn.__n4f5d3598856347cabddc51eb()[key].SetData(0, eeg[key].GetData(0));
								ebn.__n4f5d3598856347cabddc51eb()[key].SetData(2, eeg[key].GetData(1));
								ebn.__n4f5d3598856347cabddc51eb()[key].SetData(3, eeg[key].GetData(2));
								ebn.__n4f5d3598856347cabddc51eb()[key].SetData(1, eeg[key].GetData(3));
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

        protected internal Dictionary<int, BarItem> eeg;

        #endregion
    }

	public class LinkedSeries : ChartSeries2
	{
		internal ChartSeries2 parentSeries;

		public LinkedSeries(CashItem newCashItem, DateTime from, DateTime to, CashItemSettings settings, ChartSeries2 ParentSeries) : base(newCashItem, from, to, settings, RangeKind.None, true, null, false)
		{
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
			if (parentSeries.ebu == true && ebn.__ned2e5bf826dc9c5bc8f9f9c4 != com.TalnoNor.Trading.cash.ChartDataType.Tick)
			{
				// This branch ignores times and lines up the newest bars of this series with the
				// parent's last positions; positions older than this series' first bar get -1.
				indices = new List<int>(parentSeries.ebp.ToArray());
				int barIndex = ebn.Count - 1;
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
				indices = new List<int>(parentSeries.ebp.ToArray());
				int cnt = ebn.__nb9d20916d3e7b03098534937(parentSeries.ebx);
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
					long barTime = (long)ebn[cnt, 0];
					// When ebt is set, both times are shifted by half of ebv and cut down to the
					// start of their day before comparing. For example, with ebv equal to 12
					// hours, a bar at 18:00 moves to 24:00 and is compared as the next day.
					if (ebt == true)
					{
						long av = (parentTime + parentTime + ebv) / 2;
						parentTime = av - (av % fixTimeSpan);
						long barAv = (barTime + barTime + ebv) / 2;
						barTime = barAv - (barAv % fixTimeSpan);
					}
					if (barTime < parentTime)
					{
						while (cnt < ebn.Count)
						{
							cnt++;
							barTime = (long)ebn[cnt, 0];
							if (ebt == true)
							{
								long nextAv = (barTime + barTime + ebv) / 2;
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
						cnt++;
					}
					else
					{
						// Missing bars get negative indices -1, -2, -3 in order, so -n points at
						// missingTimes[n], which is why missingTimes starts with a placeholder 0.
						indices[i] = -All;
						missingTimes.Add((long)parentSeries.GetValue(i, 0));
						All++;
					}
				}
			}
			ebp = indices;
			ebq = missingTimes;
		}

		public override void RecalcIndicesSmart()
		{
			RecalcIndices();
		}

        #region Fields

        protected internal List<int> ebp;
        protected internal List<long> ebq;
        protected internal bool ebt;

        #endregion
    }
}
