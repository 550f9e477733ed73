using System;

namespace Scalper2
{
    /// <summary>
    /// The marks on a ladder row: the best bid and ask, the day's high and low, the last, open and close prices and the
    /// settlement and previous settlement prices. The price renderer names the first four HighestBid, LowestOffer,
    /// HighestPrice and LowestPrice.
    /// </summary>
    [Flags]
    internal enum LevelFlags
    {
        None = 0,
        BestBid = 1,
        BestAsk = 2,
        DayHigh = 4,
        DayLow = 8,
        LastPrice = 16,
        Open = 32,
        Close = 64,
        SettlementPrice = 128,
        PreviousSettlementPrice = 256,
        HighestBid = BestBid,
        LowestOffer = BestAsk,
        HighestPrice = DayHigh,
        LowestPrice = DayLow
    }
}
