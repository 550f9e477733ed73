using System;
using PerformanceData;

namespace Performance
{
    /// <summary>
    /// The data behind a performance view: the performance items it shows (a strategy's runtime, a
    /// back-test result, or the accounts' records gathered in a back-test context) with their
    /// report, and the drawdown figures the charts compute from it (0 the largest drawdown, 1 its
    /// percentage, 2 the average, 3 its percentage, 4 the absolute drawdown). The views and panels
    /// name the items PerformItems, PerformanceItems, CurrentPerformItems or AccountPerfomanceInfo,
    /// and the figures DrawdownStats or DrawdownValues.
    /// </summary>
    public class PerformanceDataProvider : IDisposable
    {
        private IPerformItems performItems;
        private double[] drawdowns;

        public PerformanceDataProvider(IPerformItems items)
        {
            performItems = items;
        }

        public IPerformItems PerformItems
        {
            get { return performItems; }
            set { performItems = value; }
        }

        public IPerformItems PerformanceItems
        {
            get { return performItems; }
            set { performItems = value; }
        }

        public IPerformItems CurrentPerformItems
        {
            get { return performItems; }
            set { performItems = value; }
        }

        public IPerformItems AccountPerfomanceInfo
        {
            get { return performItems; }
        }

        /// <summary>
        /// The accounts' data the figures are taken over, which the statistics strip gets with the items: none for a
        /// strategy's items (they carry their account); the back-test context's provider hands its accounts.
        /// </summary>
        public virtual object AccountDataProvider
        {
            get { return null; }
        }

        public double[] DrawdownStats
        {
            get { return drawdowns; }
            set { drawdowns = value; }
        }

        public double[] DrawdownValues
        {
            get { return drawdowns; }
            set { drawdowns = value; }
        }

        public virtual PerformanceReportType ReportType
        {
            get { return PerformanceReportType.StrategyPerformance; }
        }

        /// <summary>
        /// Loads the data of the period again; true when a load was started (its end is reported by
        /// the provider). A strategy's items are complete as they are: nothing to load.
        /// </summary>
        public virtual bool ReloadData(DateTime startTime, DateTime endTime, bool allowCancel, bool reload)
        {
            return false;
        }

        /// <summary>The items belong to their strategy or back-test; the provider only lets them go.</summary>
        public virtual void Dispose()
        {
            performItems = null;
            drawdowns = null;
        }
    }
}
