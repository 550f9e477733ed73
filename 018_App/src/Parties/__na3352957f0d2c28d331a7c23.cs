using Charting3;

namespace Parties
{
    /// <summary>
    /// The history query the time and sales and aggressor panels build: a history request (Charting3.HistoryRequest)
    /// under the hashed names they call - the account (InstrumentsAccount), the period in ticks (StartTicks /
    /// EndTicks), the instrument, the time frame (Options), the reload, trades-history and incremental switches,
    /// and whether the panel sits in a chart (kept with the query).
    /// </summary>
    public class __na3352957f0d2c28d331a7c23 : HistoryRequest
    {
        public string __nd360cee2f8b0007b8f2174e1
        {
            get { return InstrumentsAccount; }
            set { InstrumentsAccount = value; }
        }

        public long __ne6a95b2dfb83932c8b6c33f1
        {
            get { return StartTicks; }
            set { StartTicks = value; }
        }

        public long __ne4c756715a583f9be3423b0d
        {
            get { return EndTicks; }
            set { EndTicks = value; }
        }

        /// <summary>The panel showing the data sits in a chart.</summary>
        public bool ChartIntegrated { get; private set; }

        public void __n949b9edb151ff1edcb1908ff(global::Trading.Orders.IInstrument instrument) { SetInstrument(instrument); }

        public void __n899b3e39b712f549fc2ed9e0(TimeFrameInfo timeFrame) { Options = timeFrame; }

        public TimeFrameInfo __nd62cb066ff6dada05bf6fe2d() { return Options; }

        public void __nd5d0586ef2c3e1634970f54e(bool forceReload) { SetAlreadySubscribed(forceReload); }

        public void __n34ee25e2d26be83cfe596b16(bool tradesHistory) { SetTradesHistory(tradesHistory); }

        public void __n430307f5d973e7f5cd5f8bde(bool incremental) { SetIncremental(incremental); }

        public void __n2cb81ac73427a96581fc28e4(bool chartIntegrated) { ChartIntegrated = chartIntegrated; }

        /// <summary>One more switch the time and sales panel sets (false) on its query; its meaning is not told by the caller, so it is kept only.</summary>
        public bool Switch86282 { get; private set; }

        public void __n86282f08260ddd04ceb626e7(bool value) { Switch86282 = value; }
    }
}
