using System.Collections.Generic;
using com.TalnoNor.Trading.commons.cache.Algorithm;

namespace App.Panels
{
    /// <summary>
    /// The heatmap panel's names for the data cache's algorithm cache: the worker that knows the server's
    /// heatmap-list calculations and keeps the panels subscribed to them.
    /// </summary>
    internal static class HeatmapAlgorithmNames
    {
        extension(TradeHistory.DataCache2 dataCache)
        {
            /// <summary>The data cache's algorithm cache.</summary>
            public Algorithms.AlgorithmCache TickChecker => dataCache.marketDepthCache;
        }

        extension(Algorithms.AlgorithmInfo algorithm)
        {
            /// <summary>
            /// The instrument lists a heatmap-list calculation runs on: the id list its announcement carries
            /// (AlgorithmIds, kept as RouteIds). Plainest reading: a list calculation's ids are its lists.
            /// </summary>
            public List<int> GetUserInstrumentListIDs() => algorithm.RouteIds;

            /// <summary>The id the panels subscribe and unsubscribe with (the algorithm's id).</summary>
            public long RequestID => algorithm.Id;
        }
    }
}
