using System;
using System.Collections.Generic;
using System.Threading;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using PerformanceData;

namespace Performance
{
    /// <summary>
    /// The account performance panel's data: the selected accounts' records gathered in a back-test
    /// context, the asset the figures are shown in, and the period. A reload recalculates the
    /// context's returns on a pool thread and raises DataUpdated when it is done (the panel shows
    /// its loading overlay until then).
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

        public override void Dispose()
        {
            DataUpdated = null;
            base.Dispose();
        }
    }
}
