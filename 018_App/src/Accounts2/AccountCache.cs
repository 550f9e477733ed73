/*
 * Keeps the trading accounts and their users built from account update messages. Accounts are
 * indexed by account id, by the message's client reference and by account number. The class also
 * owns an omnibus account cache that omnibus messages are passed to. OnAccountUpdate is the main
 * path: it removes, or creates and fills, an account, links it to a user, tracks whether
 * currencies differ, starts loading missing asset instruments and raises the matching added,
 * updated, removed, status or assets event. Readers take snapshot lists, and a sorted list is
 * cached until an account is added or removed or Reset runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Accounts;
using App.Alerts;
using TradeHistory;
using OrderTypes;

namespace Accounts2
{
    public partial class AccountCache : IAccountRepository
    {
        private readonly AccountOmnibusCache omnibusCache;
        private readonly DataCache2 dataCache;
        public event AccountEventHandler AccountRemoved2;
        public event AccountEventHandler AccountAdded3;
        public event AccountEventHandler AccountUpdated3;
        public event AccountEventHandler AccountStatusChanged;
        public event AccountEventHandler AccountAssetsLoaded;
        /// <summary>
        /// Says whether sortedAccounts matches the current accounts. It is cleared on add, remove
        /// and Reset.
        /// </summary>
        private bool accountsSorted = false;
        private bool hasMixedCurrencies = false;
        public bool HasMixedCurrencies { get => hasMixedCurrencies; private set => hasMixedCurrencies = value; }
        List<Account> sortedAccounts;
        /// <summary>
        /// Users keyed by user id, filled by UpdateUser and SetUser.
        /// </summary>
        private readonly ConcurrentDictionary<string, User> users = new ConcurrentDictionary<string, User>();
        /// <summary>
        /// Accounts keyed by the message OrderId. This is the primary index that the snapshots and
        /// linear searches read.
        /// </summary>
        private readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>();
        /// <summary>
        /// The same accounts keyed by the message ClientReference.
        /// </summary>
        private readonly ConcurrentDictionary<string, Account> accountsByFullName = new ConcurrentDictionary<string, Account>();
        /// <summary>
        /// Keyed by AccountId after each fill. ClearAccountNumbers may empty it, and
        /// FindAccountByNumber then falls back to a scan.
        /// </summary>
        private readonly ConcurrentDictionary<string, Account> accountsByNumber = new ConcurrentDictionary<string, Account>();
        /// <summary>
        /// Currency of the first AccountType 0 account seen since Reset.
        /// </summary>
        string currency;
        public int AccountCount3 => accounts.Count;
        public IAccountStore Omnibus => omnibusCache;

        // IAccountRepository under the names the repository gives these members.
        public event AccountEventHandler AccountAdded
        {
            add { AccountAdded3 += value; }
            remove { AccountAdded3 -= value; }
        }

        public event AccountEventHandler AccountRemoved
        {
            add { AccountRemoved2 += value; }
            remove { AccountRemoved2 -= value; }
        }

        public event AccountEventHandler AccountUpdated
        {
            add { AccountUpdated3 += value; }
            remove { AccountUpdated3 -= value; }
        }

        /// <summary>
        /// Raised with the account that brought a new user, and with the last account of a user
        /// who is gone.
        /// </summary>
        public event AccountEventHandler UserAdded;

        public void AddAccountListener(AccountEventHandler handler) { AccountUpdated += handler; }

        public void RemoveAccountListener(AccountEventHandler handler) { AccountUpdated -= handler; }

        public event AccountEventHandler UserRemoved;

        public int AccountCount => AccountCount3;

        /// <summary>
        /// True once the accounts are known to hold more than one currency.
        /// </summary>
        public bool IsLoaded => HasMixedCurrencies;

        public IAccountStore AccountFilter => omnibusCache;

        /// <summary>
        /// By id or by the account's name (login), as the order tickets and entries look accounts up.
        /// </summary>
        public Account FindAccount(string id) => FindAccountByFullName(id);

        public Account GetAccountById(string id) => FindAccountById(id);

        public List<Account> GetAllAccounts() => GetAccounts();

        public AccountCache(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
            omnibusCache = new AccountOmnibusCache(dataCache);
        }

        /// <summary>
        /// Clears every index, the users and the omnibus cache, and raises no events.
        /// </summary>
        public void Reset()
        {
            users.Clear();
            accounts.Clear();
            accountsByFullName.Clear();
            accountsByNumber.Clear();
            omnibusCache.Reset();
            HasMixedCurrencies = false;
            // The sorted cache is not cleared here, but accountsSorted is reset so it is rebuilt.
            accountsSorted = false;
            currency = null;
        }

        public void ClearAccountNumbers()
        {
            accountsByNumber.Clear();
        }

        public Account FindAccountById(string accountId)
        {
            accounts.TryGetValue(accountId, out var res);
            return res;
        }

        public Account FindAccountByFullName(string fullAccString)
        {
            // Looks up by id first, then in the client-reference index, so a string that is one
            // account's id and another's reference resolves to the id match.
            var result = FindAccountById(fullAccString);
            if (result != null)
            {
                return result;
            }
            accountsByFullName.TryGetValue(fullAccString, out result);
            return result;
        }

        public User FindUser(string pin)
        {
            // Scans every account's user by id. Any exception during the scan is swallowed and
            // reads as not found.
            try
            {
                foreach (var acc in GetAccounts())
                {
                    if (acc.User != null && acc.User.Id == pin)
                    {
                        return acc.User;
                    }
                }
            }
            catch { }
            return null;
        }

        public User GetUserById(string userId)
        {
            users.TryGetValue(userId, out var res);
            return res;
        }

        public void SetUser(string userId, User user)
        {
            users[userId] = user;
        }

        /// <summary>
        /// True whenever more than one account is held, whatever the accounts contain.
        /// </summary>
        public bool HasConflicts()
        {
            return accounts.Count > 1;
        }

        public Account FindAccountByNumber(string number)
        {
            // Tries the index first, then a linear scan on AccountId, so numbers still resolve
            // after ClearAccountNumbers, only more slowly.
            if (number == null) { return null; }
            accountsByNumber.TryGetValue(number, out var account);
            if (account != null) { return account; }
            foreach (var item in GetAccounts())
            {
                if (item.AccountId == number)
                {
                    return item;
                }
            }
            return null;
        }

        public List<Account> GetAccounts() => accounts.Values.ToList();

        public List<User> GetUsers()
        {
            // Distinct by the user objects' equality, giving one entry per user however many
            // accounts they own, then ordered with UserComparer.
            List<User> users = new List<User>(GetAccounts().Count);
            foreach (var acc in GetAccounts())
            {
                if (!users.Contains(acc.User)) users.Add(acc.User);
            }
            users.Sort(new UserComparer());
            return users;
        }

        public void OnAccountUpdate(TradingRequestMessage message)
        {
            bool isRemovedAccount = false;
            // The message's OrderId is the account id. ClientReference is the full-name key and
            // Instrument the user id.
            Account account = FindAccountById(message.OrderId);
            // With Multiplier equal to 2 the account is taken out of every index. Any other value,
            // including none, creates or refreshes it.
            if (message.Multiplier == 2)
            {
                if (account != null)
                {
                    isRemovedAccount = true;
                    accounts.TryRemove(message.OrderId, out _);
                    // The account is also dropped from the number index on removal.
                    if (account.AccountId != null) accountsByNumber.TryRemove(account.AccountId, out _);
                    // The full-name entry is removed by the key this message carries, not by a key
                    // stored on the account.
                    accountsByFullName.TryRemove(message.ClientReference, out _);
                    accountsSorted = false;
                }

                // Detaches the account from its user. The user leaves the index, and UserRemoved
                // fires with this account, only when it was the user's last account.
                if (account != null && account.User != null)
                {
                    account.User.Accounts.Remove(account);
                    if (account.User.Accounts.Count == 0)
                    {
                        users.TryRemove(account.User.Id, out _);
                        UserRemoved?.Invoke(dataCache, account);
                    }
                }

                // Runs whenever the cache is ready and connected, even if no account matched the
                // id.
                if (dataCache.IsReady && dataCache.TradeConnection != null)
                {
                    dataCache.TradeConnection.vkg();
                }
                if (isRemovedAccount)
                {
                    RaiseAccountRemoved(account);
                }
            }
            else
            {
                bool isNewAccount = false;
                // An unknown id with no Portfolio and a reference other than OFFLINE-USER is
                // ignored, unless Instrument names a user already attached to a held account.
                // FindUser searches accounts, not the users index.
                if (account == null)
                {
                    if (message.Portfolio == null && message.ClientReference != "OFFLINE-USER")
                    {
                        if (message.Instrument == null) return;
                        else if (FindUser(message.Instrument) == null) return;
                    }
                    account = new Account(dataCache);
                    accounts[message.OrderId] = account;
                    accountsByFullName[message.ClientReference] = account;
                    accountsSorted = false;
                    isNewAccount = true;
                    // isRemovedAccount is also set for a new account, and later it selects the
                    // added event instead of the updated one.
                    isRemovedAccount = true;
                }
                // Status is captured before UpdateUser changes it. The value -1 marks an account
                // that had no user, so a newly linked user never triggers a status change event.
                var oldStatus = -1;
                if (account.User != null)
                {
                    oldStatus = account.User.Status;
                }
                // Compares against the account's names as they stand before FillAccount applies
                // the message.
                var isSharesListChanged = CheckSharesListChange(account, message);

                UpdateUser(message, account);

                account.FillAccount(message);

                // When no route is missing, AccountAssetsLoaded fires at once on the calling
                // thread. Otherwise a background task requests each missing route, ignores the
                // results, and raises the event from that task's thread once all are requested.
                if (isSharesListChanged)
                {
                    var assetsNames = account.AssetSharesNames;
                    List<TradableRoute> resultList = GetMissingRoutes(assetsNames);
                    if (resultList.Count == 0)
                    {
                        RaiseAccountAssetsLoaded(account);
                    }
                    else
                    {
                        Task.Factory.StartNew(() =>
                        {
                            resultList.ForEach((x) =>
                            {
                                dataCache.Instruments.GetInstrumentByTradableRoute(x.TradableId, x.RouteId);
                            });
                            RaiseAccountAssetsLoaded(account);
                        });
                    }
                }

                // Indexed by the AccountId that FillAccount has just set.
                accountsByNumber[account.AccountId] = account;
                // Makes the same call as the removal path, here only when a new account was
                // created.
                if (isNewAccount && dataCache.IsReady && dataCache.TradeConnection != null)
                {
                    dataCache.TradeConnection.vkg();
                }

                // Only AccountType 0 accounts count. The first currency becomes the reference, and
                // one differing account sets the flag until Reset. Example: USD then EUR gives
                // true, and removing the EUR account later leaves it true.
                if (!HasMixedCurrencies && account.AccountType == 0)
                {
                    if (string.IsNullOrEmpty(currency)) currency = account.Currency;
                    else if (account.Currency != currency) HasMixedCurrencies = true;
                }

                // RaiseAccountAdded stays silent before the cache is ready, whereas the updated
                // event always fires.
                if (isRemovedAccount)
                {
                    RaiseAccountAdded(account);
                }
                else
                {
                    RaiseAccountUpdated(account);
                }

                // Only an account that already had a user can pass the first test, so account.User
                // is set here.
                if (oldStatus != -1 && oldStatus != account.User.Status)
                {
                    RaiseAccountStatusChanged(account);
                }
            }
        }

        private void UpdateUser(TradingRequestMessage mess, Account acc)
        {
            // A user is looked up only while the account has none, so once a user link is made it
            // is never replaced here.
            var user = acc.User;
            if (user == null)
            {
                // An existing user under the Instrument id is reused, so several accounts can
                // share one user.
                user = mess.Instrument != null ? GetUserById(mess.Instrument) : null;
                if (user == null)
                {
                    string login = mess.Portfolio;
                    // Without an Instrument, the account's OrderId doubles as the user id. The
                    // permission level defaults to 5 when Timeout is absent.
                    string userId = mess.Instrument ?? mess.OrderId;
                    byte status = mess.Multiplier.Value;
                    int permissionLevel = mess.Timeout ?? 5;
                    string username = mess.AccountNumber;
                    int clientType = mess.PageSize.Value;

                    user = new User(userId, status, login, permissionLevel, username, clientType, "", acc.DataCache);
                    SetUser(userId, user);
                    UserAdded?.Invoke(dataCache, acc);
                }
                // Links both ways. The account is added to the user's list, which the removal path
                // counts to decide when the user goes.
                user.Accounts.Add(acc);
                acc.User = user;
            }
            else
            {
                // For an already linked user, only the values present in the message are
                // overwritten.
                if (mess.Multiplier != null)
                    user.Status = mess.Multiplier.Value;
                if (mess.Timeout != null)
                    user.ClientType = mess.Timeout.Value;
                if (mess.PageSize != null)
                    user.GroupId = mess.PageSize.Value;
            }
        }

        private void RaiseAccountRemoved(Account acc)
        {
            AccountRemoved2?.Invoke(dataCache, acc);
        }

        private bool CheckSharesListChange(Account acc, TradingRequestMessage message)
        {
            // Tags count as changed when the account has no names yet or the sequences differ in
            // any element or in order. Example: A,B against B,A is a change. Any non-empty
            // Executions also counts, whatever the names.
            if (message.Tags != null)
            {
                if (acc.AssetSharesNames == null || !message.Tags.SequenceEqual(acc.AssetSharesNames))
                {
                    return true;
                }
            }
            if (message.Executions != null)
            {
                if (message.Executions.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the asset routes whose instrument is not yet loaded. It returns an empty list
        /// when the instrument store does not look instruments up remotely or there are no names. Assets with TradableId
        /// "-1" and unknown names are skipped.
        /// </summary>
        private List<TradableRoute> GetMissingRoutes(List<string> assetsNames)
        {
            var resultList = new List<TradableRoute>();
            if (dataCache.Instruments.UseRemoteLookup && assetsNames?.Count > 0)
            {
                foreach (var assetName in assetsNames)
                {
                    var asset = dataCache.FindAssetByName(assetName);
                    if (asset != null)
                    {
                        if (asset.TradableId == "-1") continue;
                        // A route whose instrument the store already returns is left out.
                        if (dataCache.Instruments.GetInstrumentByTradableRoute(asset.TradableId, asset.RouteId) == null)
                            resultList.Add(new TradableRoute(asset.TradableId, asset.RouteId));
                    }
                }
            }
            return resultList;
        }

        protected void RaiseAccountAdded(Account acc)
        {
            // An added event is dropped, not queued, when the cache is not ready or the account is
            // null.
            if (AccountAdded3 != null && dataCache.IsReady && acc != null)
            {
                AccountAdded3(dataCache, acc);
            }
        }

        protected void RaiseAccountAssetsLoaded(Account acc)
        {
            AccountAssetsLoaded?.Invoke(dataCache, acc);
        }

        protected void RaiseAccountUpdated(Account acc)
        {
            AccountUpdated3?.Invoke(dataCache, acc);
        }

        /// <summary>
        /// Lets callers outside the cache raise AccountUpdated for an account they changed.
        /// </summary>
        public void NotifyAccountUpdated(Account account)
        {
            RaiseAccountUpdated(account);
        }

        protected void RaiseAccountStatusChanged(Account acc)
        {
            AccountStatusChanged?.Invoke(dataCache, acc);
        }

        public List<Account> GetAccountsCopy()
        {
            try
            {
                // Locks the dictionary object itself. On any exception the failure is logged and
                // an empty list is returned.
                lock (accounts)
                {
                    return new List<Account>(accounts.Values);
                }
            }
            catch (Exception)
            {
                var res = new List<Account>();
                Utils.Log("DAccounts::getAccountsCopy", "Can't get accounts from datacache", QuoteField2.Error);
                return res;
            }
        }

        public void OnOmnibusMessage(OmnibusAccountMessage accountOmnibusMessage)
        {
            omnibusCache.ApplyOmnibus(accountOmnibusMessage);
        }

        /// <summary>
        /// Walks the cached sorted order. With the defaults, MAM and linked accounts are kept and
        /// spread-panel accounts can be dropped.
        /// </summary>
        public List<Account> GetFilteredAccounts(bool addMAM = true, bool addLinked = true, bool addSpread = false)
        {
            List<Account> sortedList = new List<Account>();
            try
            {
                // Spread-panel accounts are skipped only when Utils.IsReadOnlyMode is true and
                // addSpread is false.
                var isSpreadInstalled = Utils.IsReadOnlyMode;
                var linkedUser = dataCache.LoginInfo.CurrentUser;
                foreach (var acc in GetSortedAccounts())
                {
                    // Uses exact equality, so an account whose flag combines Mam with other bits
                    // is not skipped. The linked test below checks a single bit instead.
                    if (!addMAM && acc.AccountVisibilityFlag == AccountVisibility.Mam)
                    {
                        continue;
                    }
                    // The linked test covers accounts of the logged-in user as well as those
                    // carrying the Linked flag.
                    if (!addLinked && (acc.User == linkedUser || (acc.AccountVisibilityFlag & AccountVisibility.Linked) == AccountVisibility.Linked))
                    {
                        continue;
                    }
                    if (!addSpread && isSpreadInstalled && acc.IsAccountForSpreadPanel)
                    {
                        continue;
                    }
                    sortedList.Add(acc);
                }
            }
            catch { }
            return sortedList;
        }

        public List<User> GetUserSnapshot()
        {
            // Keeps one user per login from the filtered accounts, with the first account winning,
            // then orders them by login using the default string comparison. Example: logins b, a,
            // b give users a then b. Accounts without a user are skipped.
            List<string> logins = new List<string>();
            Dictionary<string, User> users = new Dictionary<string, User>();
            var accs = GetFilteredAccounts();
            for (int n = 0; n < accs.Count; n++)
            {
                if (accs[n].User != null)
                {
                    if (!logins.Contains(accs[n].User.Login))
                    {
                        logins.Add(accs[n].User.Login);
                        users[accs[n].User.Login] = accs[n].User;
                    }
                }
            }
            logins.Sort();
            var sortedList = new List<User>();
            for (int i = 0; i < logins.Count; i++)
            {
                sortedList.Add(users[logins[i]]);
            }
            return sortedList;
        }

        public User FindUserByLogin(string login)
        {
            // Linear search by login over the accounts, like FindUser. Exceptions read as not
            // found.
            try
            {
                foreach (var acc in GetAccounts())
                {
                    if (acc.User != null && acc.User.Login == login)
                    {
                        return acc.User;
                    }
                }
            }
            catch { }
            return null;
        }

        private List<Account> GetSortedAccounts()
        {
            // A cached list is handed out as a copy, but the call that builds the cache returns
            // the same list it stores.
            if (accountsSorted)
            {
                return new List<Account>(sortedAccounts);
            }
            var sortedList = GetAccounts();
            sortedList.Sort(new AccountComparer());
            sortedAccounts = sortedList;
            accountsSorted = true;
            return sortedList;
        }
    }
}
