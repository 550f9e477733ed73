/*
 * Declares read access to accounts: their count and list, omnibus account info by name or as a
 * list, and a change event.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Accounts
{
    public interface IAccountStore
    {
        int AccountCount { get; }
        bool HasOmnibusAccounts { get; }
        List<Account> GetAccounts();
        AccountInfo GetOmnibusAccount(string omnibusAccountName);
        List<AccountInfo> GetOmnibusAccounts();
        event Action AccountsChanged;
    }
}
