using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace App.Portfolio
{
    /// <summary>
    /// The accounts of the current portfolio group that no account group holds yet (PortfolioCache.
    /// GetAvailableAccounts): the portfolio accounts panel offers only these. The assigned / unassigned handlers are
    /// kept for the panel; no message of this server tells an account's assignment apart, so nothing raises them.
    /// </summary>
    public class FreeAccounts
    {
        private readonly PortfolioCache cache;

        public FreeAccounts(PortfolioCache cache)
        {
            this.cache = cache;
        }

        public event Action<int, string> AccountAssigned;

        public event Action<int, string> AccountUnassigned;

        public List<Account> GetAccounts() => cache?.GetAvailableAccounts() ?? new List<Account>();
    }
}
