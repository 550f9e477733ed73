using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Charting3;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// Fills the volume at price of the bars of a bar store (BaseInterval.Info) from the trades
    /// (the tick history) of the same instrument, for the cluster, profile and bar statistics
    /// studies, and keeps the list of series that show each store. One manager serves one data
    /// cache.
    /// </summary>
    public class CashManager
    {
        private static readonly ConditionalWeakTable<DataCache2, CashManager> managers = new ConditionalWeakTable<DataCache2, CashManager>();

        private readonly Dictionary<ChartHost, List<ChartSeries2>> callbacks = new Dictionary<ChartHost, List<ChartSeries2>>();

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
        /// kept unless forceReload). The trades are asked for the period, newest first, one answer
        /// (at most a history read's limit of ticks) after the other, until the period's start is
        /// reached, the server has no older ones or the token is cancelled.
        /// </summary>
        public void LoadVolumeHistoryPeriod(ChartHost cashItem, int archiveInterval, long fromTicks, long toTicks, CancellationToken? token, bool forceReload)
        {
            if (cashItem == null || cashItem.Count == 0 || cashItem.Quotes == null || cashItem.GetInstrument() == null)
                return;
            // Ticks before the store's first bar have no bar to go to.
            long from = System.Math.Max(fromTicks, cashItem.GetOpenTime(0));
            List<BaseInterval> bars = cashItem.b;
            var filled = new HashSet<BaseInterval>();
            long to = toTicks;
            while (to >= from)
            {
                if (token.HasValue && token.Value.IsCancellationRequested)
                    return;
                HistoryRequest request = new HistoryRequest { Options = new TimeFrameInfo(0, cashItem.HistoryType), StartTicks = from, EndTicks = to };
                request.SetInstrument(cashItem.GetInstrument());
                List<BaseInterval> ticks = null;
                cashItem.Quotes.CallOnReload(ref ticks, request);
                ticks = ticks?.FindAll(tick => tick != null && tick.LeftTicks <= to);
                if (ticks == null || ticks.Count == 0)
                    break;
                // Each answer's bars get their volume at once, so the newest bars show theirs while older ones load.
                lock (bars)
                {
                    foreach (BaseInterval tick in ticks)
                    {
                        if (tick.LeftTicks < from)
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
                // The next answer ends before the oldest tick of this one.
                to = ticks[0].LeftTicks - 1;
            }
        }
    }
}
