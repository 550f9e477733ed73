/*
 * Declares an account directory: change events, load and read-only flags, and lookups of accounts
 * and users by id, name, number, group, email or login. All five events share one handler type, so
 * every subscriber receives the DataCache2 sender and an account even for UserChanged and
 * AccountsReloaded. A caller can query on demand or subscribe to follow creations, updates,
 * deletions and reloads. SelectAccount and CurrentAccount form a current-account pair.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;
using Accounts;
using hv;

namespace AccountCache
{
    /// <summary>
    /// The account parameter is written with its full namespace rather than relying on the using
    /// directives.
    /// </summary>
    public delegate void AccountChangedHandler(DataCache2 sender, com.TalnoNor.Trading.cache.Account acc);

    public interface IAccountDirectory
    {
        event AccountChangedHandler AccountCreated;
        event AccountChangedHandler AccountUpdated;
        event AccountChangedHandler AccountDeleted;
        event AccountChangedHandler UserChanged;
        event AccountChangedHandler AccountsReloaded;
        int AccountCount { get; }
        bool IsLoaded { get; }
        bool IsReadOnly { get; }
        com.TalnoNor.Trading.cache.Account GetAccountById(string id);
        com.TalnoNor.Trading.cache.Account GetAccountByName(string name);
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> GetAccountsByName(string name);
        com.TalnoNor.Trading.cache.Account GetAccountByNumber(string number);
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> GetAccountsByGroup(long groupId);
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> GetAccountsByEmail(string email);
        com.TalnoNor.Trading.cache.User GetUserById(string id);
        /// <summary>
        /// GetAllAccounts, GetAccountsFiltered, CurrentAccount and SelectAccount use the bare name
        /// Account, which the using directives resolve, unlike the fully qualified cache Account
        /// used elsewhere here.
        /// </summary>
        List<Account> GetAllAccounts();
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> GetAccounts();
        bool HasAccounts();
        int GetAccountCount();
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.User> GetUsers();
        IAccountProvider Settings { get; }
        com.TalnoNor.Trading.cache.User GetUserByLogin(string login);
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.User> ListUsers();
        /// <summary>
        /// Optional defaults come from the type the call is made through, so a call via this
        /// interface with no arguments passes true, true, false, whatever defaults an
        /// implementation declares.
        /// </summary>
        List<Account> GetAccountsFiltered(bool addMAM = true, bool addLinked = true, bool addSpread = false);
        Account CurrentAccount();
        void SelectAccount(Account account);
    }
}
