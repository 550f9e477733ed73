/*
 * Byte-coded main session phase kinds with explicit numbers 0 to 17, so codes stay fixed if
 * members are reordered. IN_BETWEEN_CLEARING is 7 here but 3 in SubTypes, so codes from the two
 * enums must not be mixed.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum MainTypes : byte
    {
        AUCTION_PRE_OPEN = 0,
        MAIN_CONTINUOUS1 = 1,
        MAIN_CONTINUOUS2 = 2,
        CONTINUOUS_PRE = 3,
        AUCTION_PRE_CLOSE = 4,
        AUCTION_PRE_MAIN_OPEN = 5,
        AUCTION_OPEN = 6,
        IN_BETWEEN_CLEARING = 7,
        AUCTION_CLOSE = 8,
        CLEARING = 9,
        SETTLEMENT_CLEARING = 10,
        FINAL_SETTLEMENT_CLEARING = 11,
        AUCTION_POST_OPEN = 12,
        AUCTION_POST_CLOSE = 13,
        CONTINUOUS_POST = 14,
        CONTINUOUS_BEFORE_MARKET = 15,
        CONTINUOUS_AFTER_MARKET1 = 16,
        CONTINUOUS_AFTER_MARKET2 = 17
    }
}
