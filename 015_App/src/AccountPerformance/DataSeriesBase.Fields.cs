using System;
using AdvancedControls;

namespace AccountPerformance
{
    public partial class DataSeriesBase
    {
        /// <summary>The performance items the series reports on (Item).</summary>
        private Indicators.IScriptRuntime ChartControl;

        /// <summary>Raised when a reload has finished (a derived series' ReloadDataFinished).</summary>
        protected RefreshHandler OnReloadDataFinish;

        /// <summary>The services a series loads through; the base makes none (Dispose lets those a series set go).</summary>
        protected IDisposable dService;
        protected IDisposable hsService;
        protected IDisposable ndService;
    }
}
