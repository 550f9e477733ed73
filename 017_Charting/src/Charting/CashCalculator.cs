using System.Threading;
using App.Alerts;
using Charting3;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Charting
{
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
