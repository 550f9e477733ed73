/*
 * Session sub-phase kinds coded 0 to 4; IN_BETWEEN_CLEARING here is 3, not the 7 of MainTypes.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum SubTypes
    {
        AUCTION_PRE_CROSS = 0,
        AUCTION_FREEZE = 1,
        CONTINUOUS = 2,
        IN_BETWEEN_CLEARING = 3,
        SETTLEMENT_CLAERING = 4
    }
}
