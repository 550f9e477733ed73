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
        LotSize = 1,
        /// <summary>
        /// The names the instrument gives the two kinds: derivatives (futures, options, spread
        /// bets, forwards) quote by tick cost and size, the others by lot.
        /// </summary>
        Both = TickCost_TickSize,
        Bid = LotSize,
        /// <summary>
        /// Quantities of a regular (tick-quoted) instrument are units; price-based ones are lots.
        /// Percent-quoted instruments (bonds) have a kind of their own.
        /// </summary>
        REGULAR = TickCost_TickSize,
        PriceBased = LotSize,
        Percents = 2,
        // The instrument panels' names: percent quoting is Percents; quantity, points and stock quoting have
        // no code of this server (local keys no instrument carries).
        Percentage = Percents,
        Qty = -2,
        Points = -3,
        Stock = -4
    }
}
