using Charting3;

namespace Parties
{
    /// <summary>
    /// The history query the time and sales and aggressor panels build: a history request (Charting3.HistoryRequest)
    /// under the names they call - the account (InstrumentsAccount), the period in ticks (StartTicks /
    /// EndTicks), the instrument, the time frame (Options), the reload, trades-history and incremental switches,
    /// and whether the panel sits in a chart (kept with the query).
    /// </summary>
    public class HistoryQuery : HistoryRequest
    {
        /// <summary>The panel showing the data sits in a chart.</summary>
        public bool ChartIntegrated { get; set; }

        /// <summary>One more switch the time and sales panel sets (false) on its query; its meaning is not told by the caller, so it is kept only.</summary>
        public bool Switch86282 { get; set; }
    }
}
