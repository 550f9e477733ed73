namespace App.Panels
{
    /// <summary>The accounts the chart panel offers its chart: the session's accounts (the account lookup's list).</summary>
    internal class AccountProvider
    {
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> GetAccounts()
        {
            var cache = global::Charting.UserSession.Current?.GetAccountCache();
            return cache != null ? cache.GetFilteredAccounts(false, true, false) : new System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account>();
        }
    }
}
