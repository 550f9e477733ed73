using Charting3;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.UnitTest
{
    /// <summary>
    /// The series the test harness runs an indicator on: the bars it is given (Reload) of the test
    /// instrument, with no quote cache behind it and no live quotes.
    /// </summary>
    internal sealed class TestHistorySeries : ExportedHistorySeries
    {
        public TestHistorySeries(InstrumentInfo instrument, TimeFrameInfo timeFrameInfo)
            : base(instrument.InstrumentDescription, null, timeFrameInfo, null, 0)
        {
            baseInstrument = instrument;
        }
    }
}
