/*
 * Keeps heatmap price levels in three nested concurrent dictionaries: the outer level keyed by one
 * long, the middle by a second long, the inner by TradableKey. StoreAlgorithmData fills the levels
 * from a heatmap message, GetCachedData reads one price level back by walking the same three
 * levels, and RemoveAlgorithm and Clear drop one outer entry or all of them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace HeatmapCaching
{
    /// <summary>
    /// Represents cache class that stores heatmap data received from server, per algorithm and instrument list.
    /// Responsible for adding/removing/clearing cached data of specific algorithm
    /// </summary>
    internal class HeatmapDataCache
    {
        private readonly ConcurrentDictionary<long, ConcurrentDictionary<long, ConcurrentDictionary<TradableKey, PriceLevel>>> heatmapDataCache = new ConcurrentDictionary<long, ConcurrentDictionary<long, ConcurrentDictionary<TradableKey, PriceLevel>>>();

        /// <summary>
        /// Add or update heatmap data in cache
        /// </summary>
        internal void StoreAlgorithmData(App.Alerts.AlgorithmBaseMessage message)
        {
            App.Alerts.AlgorithmHeatmapMessage extendedHeatmapDataPerIdMessage = message as App.Alerts.AlgorithmHeatmapMessage;
            // Storing uses the message's RequestId as the outer key and its Timestamp as the
            // middle key, creating each level on first use.
            if (!heatmapDataCache.TryGetValue(extendedHeatmapDataPerIdMessage.RequestId, out var extendedHeatmapDataPerInstrumentUpdate))
            {
                extendedHeatmapDataPerInstrumentUpdate = new ConcurrentDictionary<long, ConcurrentDictionary<TradableKey, PriceLevel>>();
                heatmapDataCache.TryAdd(extendedHeatmapDataPerIdMessage.RequestId, extendedHeatmapDataPerInstrumentUpdate);
            }

            if (!extendedHeatmapDataPerInstrumentUpdate.TryGetValue(extendedHeatmapDataPerIdMessage.Timestamp, out var extendedHeatmapData))
            {
                extendedHeatmapData = new ConcurrentDictionary<TradableKey, PriceLevel>();
                extendedHeatmapDataPerInstrumentUpdate.TryAdd(extendedHeatmapDataPerIdMessage.Timestamp, extendedHeatmapData);
            }

            foreach (KeyValuePair<TradableKey, PriceLevel> keyValuePair in extendedHeatmapDataPerIdMessage.Heatmap)
            {
                // Indexer assignment overwrites: a TradableKey already present takes the newest
                // message's PriceLevel, and keys absent from this message stay as they were.
                extendedHeatmapData[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        /// <summary>
        /// Delete heatmap data  in cache
        /// </summary>
        internal void RemoveAlgorithm(long algorithmId)
        {
            // Drops the whole entry with all its nested levels; an unknown id is ignored.
            heatmapDataCache.TryRemove(algorithmId, out var notImportant);
        }

        /// <summary>
        /// Getter for cache
        /// </summary>
        internal PriceLevel GetCachedData(HeatmapCacheKey heatmapCacheInfo, TradableKey heatmapAlgorithmDataMainInfo)
        {
            // Reads the outer level by AlgorithmId and the middle by InstrumentListId; the chained
            // TryGetValue calls stop at the first missing level.
            if (heatmapDataCache.TryGetValue(heatmapCacheInfo.AlgorithmId, out var algorithmPerIdCache) && algorithmPerIdCache.TryGetValue(heatmapCacheInfo.InstrumentListId, out var extendedHeatmapDataPerInstrument) && extendedHeatmapDataPerInstrument.TryGetValue(heatmapAlgorithmDataMainInfo, out var extendedHeatmapData))
            {
                return extendedHeatmapData;
            }

            // Null means no value at one of the three levels, not an empty price level.
            return null;
        }

        /// <summary>
        /// Clear entire cache of all algorithms data
        /// </summary>
        internal void Clear()
        {
            heatmapDataCache.Clear();
        }
    }
}
