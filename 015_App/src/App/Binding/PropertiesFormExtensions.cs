using System.Collections.Generic;

namespace App.Binding
{
    /// <summary>Small helpers under the names the settings form calls them by.</summary>
    internal static class PropertiesFormExtensions
    {
        /// <summary>The account of the id, or null.</summary>
        public static com.TalnoNor.Trading.cache.Account FindAccount(this Dictionary<string, com.TalnoNor.Trading.cache.Account> accounts, string accountId)
        {
            com.TalnoNor.Trading.cache.Account account;
            if (accountId != null && accounts != null && accounts.TryGetValue(accountId, out account))
            {
                return account;
            }
            return null;
        }
    }
}
