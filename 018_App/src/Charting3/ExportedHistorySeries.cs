using System;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace Charting3
{
    /// <summary>
    /// Bars of an instrument filled once from exported history (a saved or imported series) rather
    /// than from the live feed: it takes no quotes, is never a source of bar analysis, and the
    /// quote cache disposes it (instead of keeping it empty) when its period is purged.
    /// </summary>
    public class ExportedHistorySeries : ChartHost, IDisposable
    {
        private bool disposed;

        public ExportedHistorySeries(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo, List<BaseInterval> bars, int serverOffset)
            : base(instrDescr, parent, timeFrameInfo, false, false)
        {
            if (bars != null)
            {
                Reload(bars, serverOffset);
            }
        }

        public bool IsDisposed => disposed;

        /// <summary>Exported bars do not change with live quotes.</summary>
        public override void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
        }

        /// <summary>Empties the bars and drops the indicators that run on them.</summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            foreach (var indicator in new List<Indicators.IScriptItem>(Indicators))
            {
                RemoveIndicator(indicator, true);
            }

            Clear();
            GC.SuppressFinalize(this);
        }
    }
}
