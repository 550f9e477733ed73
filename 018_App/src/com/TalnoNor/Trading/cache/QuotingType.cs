using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum QuotingType
    {
        /// <summary>
        /// None is -1; the real types start at 0.
        /// </summary>
        None = -1,
        TickCost_TickSize = 0,
        LotSize = 1
    }
}
