/*
 * Holds a data series' shared state: a loaded flag, its report kind, a sample array and the script
 * runtime it belongs to, which Item reads and writes through ChartControl. The constructor fixes
 * the kind to StrategyPerformance. The base ReloadData loads nothing. Dispose releases three
 * services and clears their references.
 */
using System;
using PerformanceData;

namespace AccountPerformance
{
    public partial class DataSeriesBase : IDisposable
    {
        public bool IsLoaded;
        protected PerformanceReportType itemKind;
        public double[] samples;
        public Indicators.IScriptRuntime Item { get { return ChartControl; } set { ChartControl = value;} }
        public PerformanceReportType ItemKind { get { return itemKind; } }

        public DataSeriesBase(Indicators.IScriptRuntime item)
        {
            this.itemKind = PerformanceReportType.StrategyPerformance;
            this.Item = item;
        }

        public virtual bool ReloadData(DateTime startTime, DateTime endTime, bool allowCancel, bool reload)
        {
            // The base implementation loads nothing and returns false whatever range or flags it
            // is given.
            return false;
        }

        public virtual void Dispose()
        {
            if (dService != null) dService.Dispose();
            if (hsService != null) hsService.Dispose();            
            if (ndService != null) ndService.Dispose();               

            // Clearing the fields after disposing means a second Dispose call skips them instead
            // of disposing the same service twice.
            dService = null; hsService = null; ndService = null;
        }

    }
}
