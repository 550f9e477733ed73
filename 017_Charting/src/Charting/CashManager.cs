using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Charting3;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// Fills the volume at price of the bars of a bar store (BaseInterval.Info) from the trades
    /// (the tick store) of the same instrument, for the cluster, profile and bar statistics
    /// studies, and keeps the list of series that show each store. One manager serves one data
    /// cache.
    /// </summary>
    public class CashManager
    {
        private static readonly ConditionalWeakTable<DataCache2, CashManager> managers = new ConditionalWeakTable<DataCache2, CashManager>();

        private readonly Dictionary<ChartHost, List<ChartSeries2>> callbacks = new Dictionary<ChartHost, List<ChartSeries2>>();

        /// <summary>
        /// How long a load waits for the trades of a period to arrive.
        /// </summary>
        private const int LoadTimeoutMs = 30000;

        public static CashManager Of(DataCache2 dataCache)
        {
            return managers.GetValue(dataCache, d => new CashManager());
        }

        public void RegistryCallbacks(ChartSeries2 series, ChartHost cashItem)
        {
            if (series == null || cashItem == null)
                return;
            lock (callbacks)
            {
                if (!callbacks.TryGetValue(cashItem, out List<ChartSeries2> list))
                    callbacks[cashItem] = list = new List<ChartSeries2>();
                if (!list.Contains(series))
                    list.Add(series);
            }
        }

        public void UnregistryCallbacks(ChartSeries2 series, ChartHost cashItem)
        {
            if (series == null || cashItem == null)
                return;
            lock (callbacks)
            {
                if (callbacks.TryGetValue(cashItem, out List<ChartSeries2> list))
                {
                    list.Remove(series);
                    if (list.Count == 0)
                        callbacks.Remove(cashItem);
                }
            }
        }

        /// <summary>
        /// Builds the volume at price of every bar of the store that opens between fromTicks and
        /// toTicks from the instrument's trades of that period (bars that already have it are
        /// kept unless forceReload). Blocks until the trades are loaded, the wait times out or
        /// the token is cancelled.
        /// </summary>
        public void LoadVolumeHistoryPeriod(ChartHost cashItem, int archiveInterval, long fromTicks, long toTicks, CancellationToken? token, bool forceReload)
        {
            if (cashItem == null || cashItem.Count == 0 || cashItem.InstrumentDescription == null)
                return;
            ChartHost trades = ChartHost.GetOrCreate(cashItem.InstrumentDescription, new TimeFrameInfo(0, cashItem.HistoryType), cashItem.Quotes, false, true, false);
            if (trades == null)
                return;
            int waited = 0;
            while (trades.Loading && waited < LoadTimeoutMs)
            {
                if (token.HasValue && token.Value.IsCancellationRequested)
                    return;
                Thread.Sleep(50);
                waited += 50;
            }
            List<BaseInterval> bars = cashItem.GetItems();
            BaseInterval[] ticks = trades.CopyItems();
            lock (bars)
            {
                var filled = new HashSet<BaseInterval>();
                foreach (BaseInterval tick in ticks)
                {
                    if (token.HasValue && token.Value.IsCancellationRequested)
                        return;
                    if (tick == null || tick.LeftTicks < fromTicks || tick.LeftTicks > toTicks)
                        continue;
                    int index = cashItem.FindIntervalBE(tick.LeftTicks);
                    if (index < 0 || index >= bars.Count)
                        continue;
                    BaseInterval bar = bars[index];
                    if (bar.Info != null && !forceReload && !filled.Contains(bar))
                        continue;
                    if (!filled.Contains(bar))
                    {
                        bar.Info = new VolumeStatistics();
                        filled.Add(bar);
                    }
                    bar.Info.AddTradeAtPrice(0, tick.Values[0], tick.Volume, (int)tick.AgressorFlag, tick.LeftTicks, tick.LastQuoteId);
                }
            }
        }
    }
}
