using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Instruments;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.UnitTest
{
    /// <summary>
    /// The instrument the test harness runs indicators on (TestIndicator): an equity "TEST" with a
    /// point size of 0.01 and lots of 1, built as the program builds an instrument from the
    /// server's instrument message, outside any data cache and route.
    /// </summary>
    internal static class TestInstrumentProvider
    {
        private static InstrumentInfo instrument;

        public static void Initialize()
        {
            // The script host reads the application object when it attaches a script; outside the
            // terminal the harness makes a bare one.
            if (global::TradeHistory.TradeApplication.Instance == null)
            {
                new global::TradeHistory.TradeApplication();
            }
            if (instrument != null)
            {
                return;
            }
            var message = new InstrumentMessage
            {
                Id = "TEST",
                Name = "TEST",
                Descr = "Test instrument",
                InstrType = InstrumentTypeEnum.EQUITIES,
                PointSize = 0.01,
                Precision = 2,
                LotSize = 1,
                HistoryType = 4,
                DefaultChartHistoryType = 4
            };
            instrument = new global::Trading.Orders.CachedInstrument(null, null, message);
        }

        public static InstrumentInfo GetInstrument()
        {
            return instrument;
        }
    }
}
