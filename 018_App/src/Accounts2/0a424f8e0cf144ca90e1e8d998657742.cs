/*
 * Declares the contract of an account and user store, not its implementation. It offers lookups of
 * accounts by id, full name or number, lookups of users by id or login, lists and snapshots of
 * both, a count and a loaded flag. Five events report accounts added, removed or updated and users
 * added or removed, all through one handler type that receives the data cache and the account.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using Newtonsoft.Json.Linq;

namespace Accounts2
{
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
        /// The defaults include MAM and linked accounts and leave spread accounts out, so a call
        /// with no arguments is GetFilteredAccounts(true, true, false).
        /// </summary>
        List<Account> GetFilteredAccounts(bool addMAM = true,bool addLinked = true, bool addSpread=false);
    }
}
