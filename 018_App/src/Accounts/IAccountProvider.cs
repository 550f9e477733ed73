/*
 * Exposes the loaded accounts and the omnibus account templates, with an account count, a flag for
 * whether loading has finished and an event raised when the accounts change.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Accounts
{
    public interface IAccountProvider
    {
        int AccountCount { get; }

        bool IsLoaded { get; }

        event Action AccountsChanged;

        List<Account> GetAccounts();

        AccountTemplate GetOmnibusAccount(string omnibusAccountName);

        List<AccountTemplate> GetOmnibusAccounts();
    }
}
