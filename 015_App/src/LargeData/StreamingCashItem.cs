using System;
using System.Collections.Generic;
using Charting3;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace LargeData
{
    /// <summary>
    /// The history of a large range for a back test: loaded from the quote cache's vendor in parts,
    /// each spanning fewer bars than one history answer keeps (ChartHost.MaxBarsCount, the latest
    /// of a longer range), so the series holds every bar of the range. Its indicators keep their
    /// values in file-backed vectors (PotentiallyBigData).
    /// </summary>
    public class StreamingCashItem : ExportedHistorySeries
    {
        public StreamingCashItem(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo)
            : base(instrDescr, parent, timeFrameInfo, null, 0)
        {
            PotentiallyBigData = true;
        }

        /// <summary>
        /// Loads the request's range part by part, from its start on. A tick history (no fixed
        /// period length) is asked for in one part. A bar on the border of two parts is taken once.
        /// </summary>
        public void Load(HistoryRequest request)
        {
            var bars = new List<BaseInterval>();
            long partTicks = BaseInterval.GetPeriodTicks(request.Options.Period) * (MaxBarsCount - 1);
            long from = request.StartTicks;
            do
            {
                var part = new HistoryRequest(request);
                part.StartTicks = from;
                part.EndTicks = partTicks > 0 ? Math.Min(from + partTicks, request.EndTicks) : request.EndTicks;
                List<BaseInterval> partBars = null;
                parentCache.CallOnReload(ref partBars, part);
                if (partBars != null)
                {
                    foreach (var bar in partBars)
                    {
                        if (bars.Count == 0 || bar.LeftTicks > bars[bars.Count - 1].LeftTicks)
                        {
                            bars.Add(bar);
                        }
                    }
                }
                from = part.EndTicks;
            }
            while (partTicks > 0 && from < request.EndTicks);
            Reload(bars, 0);
        }
    }
}
