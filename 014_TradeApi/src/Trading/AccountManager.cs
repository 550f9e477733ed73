/*
 * Exposes a script's cached accounts as Account wrappers and keeps one given account as Current.
 * The constructor sets both sources; with no script, GetAccounts returns an empty list, and with
 * no account, Current stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runtime.Script;

namespace TradeApi.Trading
{
    public sealed class AccountManager
    {
        private readonly com.TalnoNor.Trading.cache.Account account;
        private readonly CSharpScript script;
        private readonly Account current;

        public Account Current => this.current;

        public List<Account> GetAccounts()
        {
            if (script == null)
            {
                return new List<Account>();
            }

            // The three flags are passed to the cache's filter unchanged, and each entry it
            // returns is wrapped in a new Account, so every call builds a fresh list.
            return script.ScriptCache.DataCache.AccountCache.GetFilteredAccounts(true, true, false).Select(x => new Account(x)).ToList();
        }
        public List<Account> GetAccounts(Predicate<Account> predicate)
        {
            // A null predicate keeps every account, so GetAccounts(null) returns the same set as
            // GetAccounts().
            return GetAccounts().Where(x => predicate == null || predicate(x)).ToList();
        }
        internal AccountManager(CSharpScript script, com.TalnoNor.Trading.cache.Account account)
        {
            this.account = account;
            this.script = script;
            if (account != null)
            {
                current = new Account(this.account);
            }
        }
    }
}
