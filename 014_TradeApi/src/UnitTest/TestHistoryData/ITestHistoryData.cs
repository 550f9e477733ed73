using Charting3;

namespace TradeApi.UnitTest.TestHistoryData
{
    /// <summary>
    /// A record of made-up history (a bar, a quote, a trade) as the bar of the given period it
    /// fills in a series (TestIndicator).
    /// </summary>
    internal interface ITestHistoryData
    {
        BaseInterval GetBaseInterval(int period);
    }
}
