/*
 * Source of the current price: level-1 quotes (0), trades (1) or Level1MainOnly (2).
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum CurPriceSource
    {
        Level1,
        Trades,
        Level1MainOnly
    }
}
