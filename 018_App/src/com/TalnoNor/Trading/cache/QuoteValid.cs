using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum QuoteValid
    {
        /// <summary>
        /// Last is zero, so an unset field reads as Last.
        /// </summary>
        Last = 0,
        Valid = 1,
        Invalid = 2,
        ValidForMarket = 3,
        // Any quote: the last one, whatever its state.
        ANY = Last,
        // The panels' names: any (the last) quote, the current one, and the live price a market order takes.
        Any = Last,
        Current = Last,
        // The option chain's name: the quote of the day, whatever its state.
        Day = Last,
        LIVE = ValidForMarket,
        // The order entry's name of the quote a market order is priced from (its ask/bid and sizes).
        ASK_BID_SIZE = ValidForMarket,
        // The panels' name of a fresh (valid) quote.
        New = Valid
    }
}
