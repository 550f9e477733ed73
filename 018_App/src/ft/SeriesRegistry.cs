using ap;
using hn;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace ft
{
	/// <summary>
	/// Caches chart holders by a string key built from the instrument and time frame, where the
	/// key's first part ends at a '$'.
	/// </summary>
	internal class SeriesRegistry
	{
		private readonly bdi cache;

		public Dictionary<string, cju> jQAB;

		/// <summary>
		/// Renames every key whose part before the first '$' is oldName by replacing that part with
		/// newName, and tells clb holders their new name.
		/// </summary>
		public void aqsi(string oldName, string newName)
		{
			List<string> list = new List<string>();
			foreach (string key in jQAB.Keys)
			{
				if (key.StartsWith(oldName + "$"))
				{
					list.Add(key);
				}
			}
			if (list.Count == 0)
			{
				return;
			}
			for (int i = 0; i < list.Count; i++)
			{
				// Only the leading part before the first '$' is swapped for the new name.
				string text = newName + list[i].Substring(list[i].IndexOf('$'));
				lock (jQAB)
				{
					jQAB[text] = jQAB[list[i]];
					jQAB.Remove(list[i]);
				}
				if ((object)jQAB[text] is clb)
				{
					((object)jQAB[text] as clb).akos(newName);
				}
			}
		}

		internal bool jgAB(InstrumentDescription instDescr)
		{
			return cache.axxt.axqv.lQQB(instDescr);
		}

		internal cju aqsj(InstrumentDescription symbol, clg timeFrameInfo)
		{
			string key = bdi.vzx(symbol, timeFrameInfo, false);
			if (!jQAB.TryGetValue(key, out var value))
			{
				cva instrument = cache.axxt.axqv.kgQB(symbol);
				if (timeFrameInfo.bald != 2011)
				{
					clg timeFrameInfo2 = timeFrameInfo.aksy(com.TalnoNor.Trading.cash.ChartDataType.Default, "");
					// A clb is built for the same instrument with a default chart data type before
					// the holder that is actually stored.
					new clb(instrument, cache, timeFrameInfo2, true);
					value = clv.akxh(instrument?.InstrumentDescription, cache, timeFrameInfo, true);
				}
				else
				{
					clg timeFrameInfo3 = timeFrameInfo.aksy(0, com.TalnoNor.Trading.cash.ChartDataType.Default, "");
					new clb(instrument, cache, timeFrameInfo3, true);
					value = new cmf(instrument?.InstrumentDescription, cache, timeFrameInfo, true);
				}
				jQAB[key] = value;
			}
			return value;
		}

		internal SeriesRegistry(bdi qc)
		{
			jQAB = new Dictionary<string, cju>();
			cache = qc;
		}
	}
}
