/*
 * Finds the range of all value columns (every column but 0) over all points of one series and
 * ignores the window. A missing, empty or disposed series returns false, with min and max left at
 * their seed values.
 */
using System;

namespace Charting
{
	public class SeriesMinMaxProvider : MinMaxProvider, IDisposable
	{
		private ILevelSeries series;

		public SeriesMinMaxProvider(ILevelSeries serie)
		{
			this.series = serie;
		}

		public bool FindMinMax(out double min, out double max, ChartWindow window)
		{
			min = double.MaxValue;
			max = double.MinValue;
			if (series == null || series.Count == 0 || series.Length == 0)
			{
				return false;
			}

			for (int i = 0; i < series.Count; i++)
			{
				for (int j = 1; j < series.Length; j++)
				{
					double value = series.GetValue(i, j);
					min = Math.Min(min, value);
					max = Math.Max(max, value);
				}
			}

			return true;
		}

		public void Dispose()
		{
			series = null;
		}
	}
}
