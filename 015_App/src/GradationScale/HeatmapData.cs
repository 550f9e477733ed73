using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GradationScale
{
    /// <summary>
    /// One stock of the heatmap, as the map's tiles and the info strip read it: the program's heatmap item
    /// (Heatmap.HeatmapItem: the instrument, its market capitalization and the price figures the heatmap's data cache
    /// holds for the list's calculation).
    /// </summary>
    internal class HeatmapData
    {
        private readonly Heatmap.HeatmapItem item;
        private readonly InstrumentInfo instrument;

        internal HeatmapData(Heatmap.HeatmapItem item)
        {
            this.item = item;
            instrument = new InstrumentInfo(item.Instrument);
        }

        /// <summary>
        /// The stocks of the list (HeatmapItem.LoadAsync: its instruments with a market capitalization, hidden ones left
        /// out), with the figures of the given calculation; a load cancelled meanwhile stops early (the caller drops it).
        /// </summary>
        public static async Task<List<HeatmapData>> LoadAsync(Trading.CustomLists.CustomList list, Charting.AppContext app, HeatmapCacheInfo cacheInfo, CancellationToken cancellation)
        {
            var items = await Heatmap.HeatmapItem.LoadAsync(list, TradeHistory.TradeApplication.Instance, cacheInfo != null ? cacheInfo.ToCacheKey() : null);
            var result = new List<HeatmapData>(items.Count);
            foreach (Heatmap.HeatmapItem item in items)
            {
                if (cancellation.IsCancellationRequested)
                    break;
                result.Add(new HeatmapData(item));
            }
            return result;
        }

        /// <summary>
        /// Drops the data cache's heatmap figures of the list calculations that run on none of the given lists (the
        /// user's heatmap lists a list calculation runs on, the selected one first), so figures of lists that are no
        /// longer heatmap lists are not kept; the figures of those lists stay. Stops when the heatmap starts a newer refresh (the token). Without toggles
        /// (no session) there is nothing to clean.
        /// </summary>
        public static void CleanListAndCacheInformation(IEnumerable<Trading.CustomLists.CustomList> lists, global::FeatureToggles toggles, CancellationToken cancellation)
        {
            TradeHistory.DataCache2 dataCache = toggles == null ? null : global::Charting.UserSession.Current?.DCache;
            Algorithms.AlgorithmCache algorithms = dataCache?.marketDepthCache;
            if (algorithms == null)
                return;
            var shownListIds = new HashSet<int>();
            foreach (Trading.CustomLists.CustomList list in lists)
                shownListIds.Add(list.GetId());
            foreach (Algorithms.AlgorithmInfo algorithm in algorithms.GetAlgorithmsByType(com.TalnoNor.Trading.commons.cache.Algorithm.AlgorithmType.HeatMapListId))
            {
                if (cancellation.IsCancellationRequested)
                    return;
                if (!algorithm.RouteIds.Exists(shownListIds.Contains))
                    algorithms.Tracker.RemoveAlgorithm(algorithm.Id);
            }
        }

        /// <summary>The program's heatmap item behind the stock (its sector, industry, symbol, change and capitalization).</summary>
        internal Heatmap.HeatmapItem Item
        {
            get { return item; }
        }

        /// <summary>What the info strip shows the stock as: its instrument (display name, logo).</summary>
        public InstrumentInfo getType()
        {
            return instrument;
        }

        /// <summary>The last price, formatted by the instrument.</summary>
        public string getLastIndexValueFormated()
        {
            return item.LastPrice;
        }

        /// <summary>The change since the previous close, formatted by the instrument.</summary>
        public string getChangeValueFormated()
        {
            return item.Change;
        }

        /// <summary>The change in percent ("N/A" without figures).</summary>
        public string getChangePercentFormated()
        {
            return item.ChangePercent;
        }

        public decimal getMarketCap()
        {
            return item.Capitalization;
        }

        public string getDescription()
        {
            return item.Description;
        }
    }
}
