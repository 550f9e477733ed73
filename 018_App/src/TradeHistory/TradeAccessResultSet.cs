namespace TradeHistory
{
    using System.Collections.Generic;

    /// <summary>
    /// Combined outcome of several checks: the blocked flag plus every denial collected.
    /// </summary>
    public class TradeAccessResultSet
    {
        public bool IsBlocked;
        public bool IsAllowed => !IsBlocked;
        public List<TradeAccessResult> Reasons = new List<TradeAccessResult>();
    }
}
