using App.Alerts;
using Charting3;
using System.Threading;
using TradeHistory;
using com.TalnoNor.Trading.cache;

namespace Charting
{
    /// <summary>
    /// The chart's cluster history services (the volume studies' names for them: HistoryProvider,
    /// CashCalculator), nested here so they do not take the name of the program's
    /// Trading.History.HistoryProvider in the files that import both namespaces.
    /// </summary>
    public static class ClusterHistoryServices
    {
        /// <summary>
        /// The cluster history of a data cache as the volume studies load it: Load fills the volume
        /// at price of a bar store's bars of a period from the instrument's trades (CashManager), and
        /// Subscribe / Unsubscribe hand a study the live trades of the store through the connection's
        /// shared subscriptions (ChartDataManager). GetSelection loads the same and tells whether the
        /// trades of the period are still arriving. One provider serves one data cache.
        /// </summary>
        public class HistoryProvider
        {
            private readonly DataCache2 dataCache;

            public HistoryProvider(DataCache2 dataCache)
            {
                this.dataCache = dataCache;
            }

            public HistoryProvider GetProvider() { return this; }

            private ChartDataManager Subscriptions => dataCache?.TradeConnection?.HistoryController;

            /// <summary>Fills the volume at price of the bars between the two times (server ticks); blocks until the trades are there, the wait times out or the token is cancelled.</summary>
            public void Load(ChartHost cashItem, Account account, long fromTicks, long toTicks, CancellationToken? token, bool forceReload)
            {
                if (cashItem == null || dataCache == null)
                    return;
                CashManager.Of(dataCache).LoadVolumeHistoryPeriod(cashItem, 0, fromTicks, toTicks, token, forceReload);
            }

            /// <summary>Loads as Load does and returns the period's trades, which tell whether they are still being loaded.</summary>
            public ClusterSelection GetSelection(ChartHost cashItem, Account account, long fromTicks, long toTicks, CancellationToken? token, bool forceReload)
            {
                if (cashItem == null || cashItem.InstrumentDescription == null)
                    return null;
                Load(cashItem, account, fromTicks, toTicks, token, forceReload);
                ChartHost trades = ChartHost.GetOrCreate(cashItem.InstrumentDescription, new TimeFrameInfo(0, cashItem.HistoryType), cashItem.Quotes, false, true, false);
                return new ClusterSelection(trades);
            }

            public void Subscribe(IQuoteListener listener, ChartHost cashItem)
            {
                Subscriptions?.Subscribe(listener, cashItem);
            }

            public void Unsubscribe(IQuoteListener listener, ChartHost cashItem)
            {
                Subscriptions?.Unsubscribe(listener, cashItem);
            }
        }

        /// <summary>
        /// The bar statistics of a data cache as the bar statistics table computes them: Calculate
        /// fills the volume at price of a bar store's bars of a period (the same load as
        /// HistoryProvider.Load), AddListener / RemoveListener hand the table the store's live trades.
        /// </summary>
        public class CashCalculator
        {
            private readonly HistoryProvider history;

            public CashCalculator(HistoryProvider history)
            {
                this.history = history;
            }

            public void Calculate(ChartHost cashItem, Account account, long fromTicks, long toTicks, CancellationToken? token, bool forceReload)
            {
                history.Load(cashItem, account, fromTicks, toTicks, token, forceReload);
            }

            public void AddListener(IQuoteListener listener, ChartHost cashItem)
            {
                history.Subscribe(listener, cashItem);
            }

            public void RemoveListener(IQuoteListener listener, ChartHost cashItem)
            {
                history.Unsubscribe(listener, cashItem);
            }
        }
    }
}
