namespace TradeHistory
{
    using com.TalnoNor.Trading;

    /// <summary>
    /// The names the panels and order forms build and read a check result by (they call it a
    /// validation result): allowed results, denials with a text or a reason, and the outcome and
    /// its text.
    /// </summary>
    public partial class TradeAccessResult
    {
        public bool IsRestricted => !IsAllowed;

    }
}
