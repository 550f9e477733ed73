namespace TradeHistory
{
    public partial class AccountFilter
    {
        /// <summary>The check only answers, reporting no message (the watchlist's quiet checks); kept with the request.</summary>
        public bool CheckOnly { get; set; }
    }
}
