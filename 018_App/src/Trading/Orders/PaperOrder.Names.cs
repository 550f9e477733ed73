using System;

namespace Trading.Orders
{
    /// <summary>
    /// The paper under the names the option chain, the analyzer and the book read: its expiry, strike version,
    /// strike, instrument and greeks (the greeks already carry the side, as UpdateGreeks leaves them).
    /// </summary>
    public partial class PaperOrder
    {
        // The order terms under the order ticket's names: the time in force (TIF) and the expiry of a
        // good-till-date order (GtdExpireTime).
        public int TimeInForce { get => TIF; set => TIF = value; }
    }
}
