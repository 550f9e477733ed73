/*
 * Declares the account directory contract that AccountRegistry implements: account lookups by
 * several keys, user queries, the current selection, loading and read-only state, and five change
 * events. Consumers can depend on it without reaching the registry's message handling, since
 * ApplyAccountMessage, Reset and ProcessOmnibus are not part of it.
 */
using System.Collections.Generic;
using Accounts;
using com.TalnoNor.Trading.cache;

namespace AccountCache {
    public interface IAccountDirectory {
        IAccountProvider Settings { get; }

        int AccountCount { get; }
        bool IsLoaded { get; }
        bool IsReadOnly { get; }

        event AccountChangedHandler AccountCreated;
        event AccountChangedHandler AccountUpdated;
        event AccountChangedHandler AccountDeleted;
        event AccountChangedHandler UserChanged;
        event AccountChangedHandler AccountsReloaded;

        Account CurrentAccount();

        void SelectAccount(Account account);

        Account GetAccountById(string id);

        Account GetAccountByName(string name);

        List<Account> GetAccountsByName(string name);

        List<Account> GetAccountsByGroup(long groupId);

        List<Account> GetAccountsByEmail(string email);

        User GetUserById(string id);

        bool HasAccounts();

        Account GetAccountByNumber(string number);
        List<Account> GetAllAccounts();

        int GetAccountCount();
        List<User> GetUsers();
        List<Account> GetAccounts();

        /// <summary>
        /// Calls made through the interface take these default values, which match
        /// AccountRegistry's: MAM and linked accounts included, spread-panel accounts excluded.
        /// </summary>
        List<Account> GetAccountsFiltered(bool addMAM = true, bool addLinked = true, bool addSpread = false);
        List<User> ListUsers();

        User GetUserByLogin(string login);
    }
}
