using Charting3;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// A bar store of forecast bars. A series over one maps its bars by their UTC times and starts
    /// a new range at each hole in time (ChartSeries2.RecalcIndicesUtc).
    /// </summary>
    public abstract class ForecastCashItem : ChartHost
    {
        protected ForecastCashItem(InstrumentDescription instrDescr, QuoteCache parent, TimeFrameInfo timeFrameInfo)
            : base(instrDescr, parent, timeFrameInfo, false, false)
        {
        }
    }
}
