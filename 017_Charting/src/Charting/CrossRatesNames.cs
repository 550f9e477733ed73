using com.TalnoNor.Trading.cache;

namespace Charting
{
    /// <summary>
    /// The position tools read the cross rate between two currencies for a side under the name
    /// GetCrossPrice with the side, the instrument's cross-rate mode, the account and the key.
    /// </summary>
    public static class CrossRatesNames
    {
        extension(CrossRatesCache rates)
        {
            /// <summary>
            /// The rate from exp1 to exp2 for a position of the side: a buy at the bid table's
            /// rate, a sell at the ask table's, as the cache's own side-aware lookups read them
            /// (1.0 for a pair with no rate). The mode, account and key select nothing further: the
            /// tables hold one rate a currency pair and side.
            /// </summary>
            public double GetCrossPrice(string exp1, string exp2, TradeSide side, Trading.Orders.CrossRateMode mode, Account account, CrossRateKey key)
            {
                return rates.GetCrossPrice(exp1, exp2, side == TradeSide.Buy ? com.TalnoNor.Trading.cache.AlertLevel.Bid : com.TalnoNor.Trading.cache.AlertLevel.Ask);
            }
        }
    }
}
