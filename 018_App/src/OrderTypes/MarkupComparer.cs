/*
 * Orders items by Rank. A rank of -1 sorts first. Otherwise, if one rank's instrument type id list
 * from the cache contains the other rank, it sorts first; if not, ranks compare numerically. After
 * Dispose drops the cache, only the -1 and numeric rules apply.
 */
using System;
using System.Collections.Generic;

namespace OrderTypes
{
    class MarkupComparer<T> : IComparer<T>,IDisposable where T : IHasRank
    {
        private TradeHistory.DataCache2 dataCache;
        public MarkupComparer(TradeHistory.DataCache2 dc)
        {
            dataCache = dc;
        }
        public int Compare(T x,T y)
        {
            int rank = x.Rank;
            int rank2 = y.Rank;
            // Checked first, so two items ranked -1 compare as equal.
            if (rank == rank2)
            {
                return 0;
            }
            if (rank == -1)
            {
                return -1;
            }
            if (rank2 == -1)
            {
                return 1;
            }
            if (dataCache != null)
            {
                // For example, if rank 3's id list holds 7, x with rank 3 sorts before y with rank
                // 7.
                List<int> list = dataCache.InstrumentTypeCache.GetInstrumentTypeIds(rank);
                if (list.Contains(rank2))
                {
                    return -1;
                }
                list.Clear();
                list = dataCache.InstrumentTypeCache.GetInstrumentTypeIds(rank2);
                if (list.Contains(rank))
                {
                    return 1;
                }
            }
            return rank.CompareTo(rank2);
        }
        public void Dispose()
        {
            dataCache = null;
        }
    }

}
