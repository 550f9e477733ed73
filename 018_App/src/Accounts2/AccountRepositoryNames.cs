using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Accounts2
{
    /// <summary>
    /// The account stores' lookups and subscriptions under the names the scripts and panels call them by; the same
    /// for the connection's store (AccountCache) and the stores of all connections (AggregatedCache).
    /// </summary>
    public static class AccountRepositoryNames
    {
        extension(IAccountRepository accounts)
        {

            /// <summary>The accounts carry a fees table (the instrument details panel's fees rows); no account message here has one.</summary>
            public bool HasFeesTableValue() => false;

            /// <summary>The account shown under this login (an account without its own login goes by its id).</summary>
            public Account GetByAccountLogin(string login) => accounts.GetAccounts().Find(a => a.AccountLogin == login);
            public bool HasMultipleAccounts() => accounts.AccountCount > 1;
            /// <summary>The session's current account (the linked panels' primary account, else the selected one).</summary>
            public Account GetCurrentAccount() => global::Charting.UserSession.Current?.GetAccountSelection().GetCurrentAccount();
            public List<Account> GetAccountsByEmail(string email) => accounts.GetAccounts().FindAll(a => string.Equals(a.Email, email, System.StringComparison.OrdinalIgnoreCase));
            public List<Account> GetAccountsByUserLogin(string login) => accounts.GetAccounts().FindAll(a => a.UserLogin == login);
            /// <summary>The accounts whose user belongs to a user group (User.GroupId).</summary>
            public List<Account> GetAccountsByGroup(long groupId) => accounts.GetAccounts().FindAll(a => a.User != null && a.User.GroupId == groupId);
            // The current account changes in one place (the session's account linking).
            public void AddCurrentAccountChangedHandler(AccountEventHandler handler) { var linking = global::Charting.UserSession.Current?.GetAccountSelection(); if (linking != null) linking.CurrentAccountChanged += handler; }
            public void RemoveCurrentAccountChangedHandler(AccountEventHandler handler) { var linking = global::Charting.UserSession.Current?.GetAccountSelection(); if (linking != null) linking.CurrentAccountChanged -= handler; }
        }
    }
}
