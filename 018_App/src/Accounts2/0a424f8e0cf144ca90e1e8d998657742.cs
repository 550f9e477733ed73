using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using Newtonsoft.Json.Linq;

namespace Accounts2
{
    /// <summary>
    /// The handler receives the sender and the account that the event concerns. The User events use
    /// this same signature.
    /// </summary>
    public delegate void AccountEventHandler(TradeHistory.DataCache2 sender, Account acc);

    public interface IAccountRepository
    {
        event AccountEventHandler AccountAdded;

        event AccountEventHandler AccountRemoved;

        event AccountEventHandler AccountUpdated;

        event AccountEventHandler UserAdded;

        event AccountEventHandler UserRemoved;

        /// <summary>Subscribes / unsubscribes a handler of account changes (AccountUpdated).</summary>
        void AddAccountListener(AccountEventHandler handler);

        void RemoveAccountListener(AccountEventHandler handler);

        int AccountCount { get; }

        bool IsLoaded { get; }

        /// <summary>
        /// The lookups take an id, an account number, or a user login, which are separate keys.
        /// </summary>
        Account FindAccount(string id);
        Account FindAccountById(string id);
        Account GetAccountById(string id);
        Account FindAccountByFullName(string fullAccString);
        Account FindAccountByNumber(string number);
        User FindUser(string id);
        List<Account> GetAccounts();
        List<Account> GetAllAccounts();
        bool HasConflicts();
        List<User> GetUsers();
        Accounts.IAccountStore AccountFilter { get; }
        User FindUserByLogin(string login);
        List<User> GetUserSnapshot();
        /// <summary>
        /// By default the result includes MAM and linked accounts but not spread accounts.
        /// </summary>
        List<Account> GetFilteredAccounts(bool addMAM = true,bool addLinked = true, bool addSpread=false);
        List<Account> GetAccounts(bool addMAM, bool addLinked, bool addSpread);
        Account GetByAccountLogin(string login);
        Account GetAccountByLogin(string login);

        /// <summary>The names the panels use: the account of a login, the accounts list, how many there are.</summary>
        Account FindByLogin(string login);
        List<Account> GetAccountList(bool addMAM, bool addLinked, bool addSpread);
        int GetAccountCount();
        bool HasMultipleAccounts();
        /// <summary>The account operations' lookup of an operation's (counter) account by its id (FindAccountById).</summary>
        Account GetLoadAccount(string accountId);
        /// <summary>
        /// The account panels' names: every looked-up account, the account of a login (also the login a saved
        /// layout names), whether there is more than one account, the session's current account (the linked
        /// panels' primary account, else the selected one) and the handlers of its change.
        /// </summary>
        List<Account> LookupAccounts();
        Account LookupAccount(string login);
        Account GetAccountFromLoad(string login);
        bool IsMultiAccount();
        Account GetCurrentAccount();
        /// <summary>The account of an order's account name (an account's name is its login) and the session's
        /// current account, under the names the basket and the account rows use.</summary>
        Account GetByName(string name);
        /// <summary>The account of a login and the account list, under the hashed names the panels call
        /// (an account is saved by its ToString, its login).</summary>
        Account lQwB(string login);
        List<Account> oAwB(bool addMAM, bool addLinked, bool addSpread);
        Account GetSelectedAccount();
        /// <summary>The session's default account (the selected one, else the first of the connection), the
        /// accounts of a user's e-mail or login, and the account added/removed subscriptions, as the asset
        /// balances panel and the alert screen call them.</summary>
        Account GetDefaultAccount();
        List<Account> GetAccountsByEmail(string email);
        List<Account> GetAccountsByUserLogin(string login);
        /// <summary>The accounts whose user belongs to a user group (User.GroupId).</summary>
        List<Account> GetAccountsByGroup(long groupId);
        void AddAccountAddedHandler(AccountEventHandler handler);
        void RemoveAccountAddedHandler(AccountEventHandler handler);
        void AddAccountRemovedHandler(AccountEventHandler handler);
        void RemoveAccountRemovedHandler(AccountEventHandler handler);
        void AddCurrentAccountChangedHandler(AccountEventHandler handler);
        void RemoveCurrentAccountChangedHandler(AccountEventHandler handler);
        void AddSwitchCurrentAccountHandler(AccountEventHandler handler);
        void RemoveSwitchCurrentAccountHandler(AccountEventHandler handler);
        /// <summary>The accounts carry a fees table (the instrument details panel's fees rows); no account message here has one.</summary>
        bool HasFeesTableValue();
    }
}
