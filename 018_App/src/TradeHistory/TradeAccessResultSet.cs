namespace TradeHistory
{
    using System.Collections.Generic;

    /// <summary>
    /// Combined outcome of several checks: whether the action is allowed plus every result collected.
    /// The flag is stored in IsBlocked, which every check of TradeAllowance sets to "allowed" (at least
    /// one item, or every item, passed) and the panels build as `IsBlocked = true // IsAllowed` for an allowed set.
    /// </summary>
    public class TradeAccessResultSet
    {
        public bool IsBlocked;
        public List<TradeAccessResult> Reasons = new List<TradeAccessResult>();
    }
}
