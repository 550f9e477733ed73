/*
 * Caches one chunk of bars, tagged with its block index and an access stamp, and evicts the least
 * recently used chunks from a block dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.util;
using Charting3;

namespace TradeHistory
{
	internal class HistoryBlock
	{
		private static class ComparisonCache
		{
			public static Comparison<HistoryBlock> Comparer;
		}

		private const int MaxBlocks = 10;
		
		public List<BaseInterval> Intervals = new List<BaseInterval>();
		
		public int Index;
		
		public long LastAccess;
		
		public HistoryBlock(List<BaseInterval> BaseIntervals, int index)
		{
			Intervals = BaseIntervals;
			Index = index;
		}
		
		private static int CompareByLastAccess(HistoryBlock x, HistoryBlock y)
		{
			if (x.LastAccess > y.LastAccess)
			{
				return 1;
			}
			if (x.LastAccess < y.LastAccess)
			{
				return -1;
			}
			return 0;
		}
		
		internal static void TrimBuffers(Dictionary<int, HistoryBlock> buffers)
		{
			try
			{
				// With more than 9 blocks, the blocks are sorted oldest access first and all but
				// the newest 9 are removed, leaving room for one more; 12 blocks lose their 3
				// oldest.
				if (buffers.Count > 9)
				{
					List<HistoryBlock> list = new List<HistoryBlock>(buffers.Values);
					List<HistoryBlock> list2 = list;
					
					// The comparison delegate is built once and then reused.
					Comparison<HistoryBlock> comparison = ComparisonCache.Comparer;
					if (comparison == null)
					{
						comparison = new Comparison<HistoryBlock>(CompareByLastAccess);
						ComparisonCache.Comparer = comparison;
					}
					list2.Sort(comparison);
					for (int i = 0; i < list.Count - 9; i++)
					{
						buffers.Remove(list[i].Index);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged, not rethrown.
				Utils.LogException(ex);
			}
		}
	}
}
