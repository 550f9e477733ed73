using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using PerformanceData;
using TradeHistory;
using Trading.Orders;

namespace Performance
{
    /// <summary>
    /// The account performance panel's data: the selected accounts' records gathered in a back-test
    /// context, the asset the figures are shown in, and the period. A reload takes the accounts' fills
    /// of the period into the context's report and recalculates the context's returns on a pool
    /// thread, and raises DataUpdated when it is done (the panel shows its loading overlay until then).
    /// </summary>
    public class PerformanceDataProvider2 : PerformanceDataProvider
    {
        private readonly BacktestContext context;
        private int loading;

        public PerformanceDataProvider2(BacktestContext context)
            : base(context)
        {
            this.context = context;
        }

        /// <summary>Raised (on a pool thread) when a reload has finished.</summary>
        public event RefreshHandler DataUpdated;

        /// <summary>The accounts reported on (null: all accounts).</summary>
        public List<Account> Accounts { get; set; }

        public override object AccountDataProvider
        {
            get { return Accounts; }
        }

        /// <summary>The asset the figures are shown in (the panel's asset box).</summary>
        public Utils.ComboItem SelectedAsset { get; set; }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public override PerformanceReportType ReportType
        {
            get { return PerformanceReportType.TradePerformance; }
        }

        public override bool ReloadData(DateTime startTime, DateTime endTime, bool allowCancel, bool reload)
        {
            // The same period is loaded again only when asked to.
            if (!reload && startTime == StartTime && endTime == EndTime)
                return false;
            // One load at a time: a new request while one runs waits for its DataUpdated.
            if (Interlocked.CompareExchange(ref loading, 1, 0) != 0)
                return false;
            StartTime = startTime;
            EndTime = endTime;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    LoadTrades();
                    context?.CalculateReturns();
                }
                catch (Exception ex)
                {
                    Utils.ProcessException(ex);
                }
                finally
                {
                    Interlocked.Exchange(ref loading, 0);
                }
                DataUpdated?.Invoke();
            });
            return true;
        }

        /// <summary>
        /// The accounts' fills of the period in the context's report, as a strategy's report takes its
        /// own (a fill with a result closes a trade, the others count their fee), and the capital of
        /// the accounts before and after them.
        /// </summary>
        private void LoadTrades()
        {
            DataCache2 cache = Core2.AppContext.AppSession().AccountData.DCache;
            List<Account> accounts = Accounts ?? cache.AccountCache.GetAccounts();
            StatisticReport report = context.Report;
            report.Clear();
            double net = 0;
            foreach (TradeExecution trade in cache.TradeCache.GetLastTrades())
            {
                if (trade.Time < StartTime || trade.Time > EndTime || !accounts.Contains(trade.Account))
                    continue;
                bool closing = trade.PnL != 0;
                // The trades history names the symbol (the instruments chart counts the trades by it).
                StatisticItem item = new StatisticItem(trade.Operation, (double)trade.PnL, -(double)trade.Commission, 0, closing, 0, trade.Time, closing ? AccountPerformanceRowsType.Closed : AccountPerformanceRowsType.Open, trade.Amount, closing ? "Trading" : "Fee", trade.Instrument?.DisplayName ?? trade.TradableId, trade.RouteId);
                report.AddToStatisticReport(item.side, item.profit, item.commission, 0, closing, trade.Time, item.type, closing ? trade.Amount : 0, item.operationType, trade.TradableId, trade.RouteId);
                report.AddToTradesHistoryReport(item);
                net += item.profit + item.commission;
            }
            double balance = accounts.Sum(a => a.Balance);
            report.InitialBalance = balance - net;
            context.SetCapitalValues(balance - net, 0, 0, balance);
        }

        public override void Dispose()
        {
            DataUpdated = null;
            base.Dispose();
        }
    }
}
