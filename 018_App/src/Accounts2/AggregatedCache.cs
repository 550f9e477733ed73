/*
 * Presents several DataCache2 account caches, taken from a TradingDataManager, as one
 * IAccountRepository. Lookups walk the manager's cache list in order and return the first non-null
 * hit, while list queries and counts concatenate or add up the per-cache results. Change
 * notifications reach this class only from caches passed to SubscribeToCache, whose handlers
 * re-raise each cache event on a local event. The explicit interface events are wired onto those
 * local events so that each interface event carries the underlying cache event of the same name.
 */
using System.Collections.Generic;
using Accounts;
using TradeHistory;
using com.TalnoNor.Trading.cache;

namespace Accounts2
{
    public class AggregatedCache : IAccountRepository
    {
        /// <summary>
        /// Sole source of state: DataCacheList and ActiveCache read the manager on every access, so
        /// nothing here is copied or kept between calls.
        /// </summary>
        private TradingDataManager dataManager;

        /// <summary>
        /// Raised by OnAccountAdded and exposed through the interface as AccountAdded.
        /// </summary>
        public event AccountEventHandler AccountAdded2;

        public event AccountEventHandler AccountUpdated2;

        public event AccountEventHandler AccountDeleted;

        public event AccountEventHandler AccountBlocked;

        public event AccountEventHandler AccountUnblocked;

        private List<DataCache2> DataCacheList => dataManager.DataCaches;

        public AggregatedCache(TradingDataManager multiDataCache)
        {
            dataManager = multiDataCache;
        }

        // IAccountRepository under the names this class gives its members (the events as
        // SubscribeToCache forwards them).
        event AccountEventHandler IAccountRepository.AccountAdded
        {
            add { AccountAdded2 += value; }
            remove { AccountAdded2 -= value; }
        }

        event AccountEventHandler IAccountRepository.AccountRemoved
        {
            add { AccountDeleted += value; }
            remove { AccountDeleted -= value; }
        }

        event AccountEventHandler IAccountRepository.AccountUpdated
        {
            add { AccountBlocked += value; }
            remove { AccountBlocked -= value; }
        }

        event AccountEventHandler IAccountRepository.UserAdded
        {
            add { AccountUnblocked += value; }
            remove { AccountUnblocked -= value; }
        }

        /// <summary>
        /// Goes through the interface AccountUpdated, which lands on AccountBlocked, so these
        /// handlers run when any subscribed cache raises AccountUpdated.
        /// </summary>
        public void AddAccountListener(AccountEventHandler handler) { ((IAccountRepository)this).AccountUpdated += handler; }

        public void RemoveAccountListener(AccountEventHandler handler) { ((IAccountRepository)this).AccountUpdated -= handler; }

        event AccountEventHandler IAccountRepository.UserRemoved
        {
            add { AccountUpdated2 += value; }
            remove { AccountUpdated2 -= value; }
        }

        public int AccountCount => AccountCount2;

        public bool IsLoaded => HasAnyFlag;

        /// <summary>
        /// Not aggregated: this is the filter of the manager's DCache only.
        /// </summary>
        public Accounts.IAccountStore AccountFilter => ActiveCache;

        public Account FindAccountByFullName(string fullAccString) => AccountByFullAccString(fullAccString);

        public List<Account> GetAllAccounts() => GetAccounts();

        /// <summary>
        /// The account of that id in the first cache that holds it.
        /// </summary>
        public Account FindAccount(string id)
        {
            // List order decides which cache wins when two caches hold the same id; an empty list
            // gives null.
            foreach (DataCache2 item in DataCacheList)
            {
                Account account = item.AccountCache.FindAccount(id);
                if (account != null)
                {
                    return account;
                }
            }
            return null;
        }

        public Account FindAccountById(string id) => FindAccount(id);

        public Account GetAccountById(string id) => FindAccount(id);

        public IAccountStore ActiveCache
        {
            get
            {
                // With no DCache there is no filter, so null is returned instead of dereferencing
                // it.
                if (dataManager.DCache == null)
                {
                    return null;
                }

                return dataManager.DCache.AccountCache.AccountFilter;
            }
        }

        /// <summary>
        /// True when any cache reports its own conflicts, or when more than one cache holds exactly
        /// one account; any exception during the walk is also reported as a conflict. Example:
        /// account counts 1, 3, 1 return true at the third cache; counts 1, 0, 2 return false.
        /// </summary>
        public bool HasConflicts()
        {
            try
            {
                int num = 0;
                foreach (DataCache2 item in DataCacheList)
                {
                    if (item.AccountCache.HasConflicts())
                    {
                        return true;
                    }

                    if (item.AccountCache.AccountCount == 1)
                    {
                        num++;
                    }

                    if (num > 1)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return true;
            }
        }

        public List<Account> GetAccounts()
        {
            List<Account> list = new List<Account>();
            foreach (DataCache2 item in DataCacheList)
            {
                // Accounts are appended cache by cache, so an account present in two caches
                // appears twice.
                list.AddRange(item.AccountCache.GetAccounts());
            }

            return list;
        }

        public List<Account> SpcreadAccountList()
        {
            List<Account> list = new List<Account>();
            foreach (DataCache2 item in DataCacheList)
            {
                // Keeps only accounts flagged IsAccountForSpreadPanel, preserving cache order.
                list.AddRange(item.AccountCache.GetAccounts().FindAll(a => a.IsAccountForSpreadPanel));
            }

            return list;
        }

        /// <summary>
        /// Sum of the per-cache counts, e.g. caches holding 2 and 3 accounts give 5; an empty list
        /// gives 0.
        /// </summary>
        public int AccountCount2
        {
            get
            {
                int num = 0;
                foreach (DataCache2 item in DataCacheList)
                {
                    num += item.AccountCache.AccountCount;
                }

                return num;
            }
        }

        /// <summary>
        /// True as soon as one cache is loaded; false when none is loaded or the list is empty.
        /// </summary>
        public bool HasAnyFlag
        {
            get
            {
                foreach (DataCache2 item in DataCacheList)
                {
                    if (item.AccountCache.IsLoaded)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public virtual Account AccountByFullAccString(string fullAccString)
        {
            // Null or empty input returns null without querying any cache.
            if (string.IsNullOrEmpty(fullAccString))
            {
                return null;
            }

            foreach (DataCache2 item in DataCacheList)
            {
                Account account = item.AccountCache.FindAccountByFullName(fullAccString);
                if (account != null)
                {
                    return account;
                }
            }

            return null;
        }

        public User FindUser(string userId)
        {
            foreach (DataCache2 item in DataCacheList)
            {
                User user = item.AccountCache.FindUser(userId);
                if (user != null)
                {
                    return user;
                }
            }

            return null;
        }

        public Account FindAccountByNumber(string number)
        {
            Account account = null;
            // The loop stops at the first hit; if no cache matches, account holds the last null
            // result, and with no caches it stays at its initial null.
            foreach (DataCache2 item in DataCacheList)
            {
                account = item.AccountCache.FindAccountByNumber(number);
                if (account != null)
                {
                    break;
                }
            }

            return account;
        }

        public List<User> GetUsers()
        {
            List<User> list = new List<User>();
            foreach (DataCache2 item in DataCacheList)
            {
                list.AddRange(item.AccountCache.GetUsers());
            }

            return list;
        }

        /// <summary>
        /// Forwards with the originating cache as sender, so subscribers can tell which cache the
        /// account came from.
        /// </summary>
        private void OnAccountAdded(DataCache2 sender, Account acc)
        {
            if (AccountAdded2 != null)
            {
                AccountAdded2(sender, acc);
            }
        }

        /// <summary>
        /// Each call adds the handlers again, so subscribing the same cache twice delivers each of
        /// its events twice.
        /// </summary>
        public void SubscribeToCache(DataCache2 dataCache)
        {
            dataCache.AccountCache.AccountAdded += OnAccountAdded;
            dataCache.AccountCache.UserRemoved += OnUserRemoved;
            dataCache.AccountCache.UserAdded += OnUserAdded;
            dataCache.AccountCache.AccountUpdated += OnAccountUpdated;
            dataCache.AccountCache.AccountRemoved += OnAccountRemoved;
        }

        /// <summary>
        /// Re-raised on AccountUpdated2, which the interface exposes as UserRemoved.
        /// </summary>
        private void OnUserRemoved(DataCache2 sender, Account acc)
        {
            AccountUpdated2?.Invoke(sender, acc);
        }

        /// <summary>
        /// Re-raised on AccountUnblocked, which the interface exposes as UserAdded.
        /// </summary>
        private void OnUserAdded(DataCache2 sender, Account acc)
        {
            if (AccountUnblocked != null)
            {
                AccountUnblocked(sender, acc);
            }
        }

        /// <summary>
        /// Re-raised on AccountBlocked, which the interface exposes as AccountUpdated.
        /// </summary>
        private void OnAccountUpdated(DataCache2 sender, Account acc)
        {
            if (AccountBlocked != null)
            {
                AccountBlocked(sender, acc);
            }
        }

        /// <summary>
        /// Re-raised on AccountDeleted, which the interface exposes as AccountRemoved.
        /// </summary>
        private void OnAccountRemoved(DataCache2 sender, Account acc)
        {
            if (AccountDeleted != null)
            {
                AccountDeleted(sender, acc);
            }
        }

        public List<Account> GetFilteredAccounts(bool addMAM = true, bool addLinked = true, bool addSpread = false)
        {
            List<Account> list = new List<Account>();
            foreach (DataCache2 item in DataCacheList)
            {
                // The three flags are passed unchanged to every cache and the results are
                // concatenated.
                list.AddRange(item.AccountCache.GetFilteredAccounts(addMAM, addLinked, addSpread));
            }

            return list;
        }

        public List<User> GetUserSnapshot()
        {
            List<User> list = new List<User>();
            foreach (DataCache2 item in DataCacheList)
            {
                list.AddRange(item.AccountCache.GetUserSnapshot());
            }

            return list;
        }

        public User FindUserByLogin(string login)
        {
            // First cache in list order whose FindUserByLogin returns a user wins; null if none
            // does.
            foreach (DataCache2 item in DataCacheList)
            {
                User userByLogin = item.AccountCache.FindUserByLogin(login);
                if (userByLogin != null)
                {
                    return userByLogin;
                }
            }

            return null;
        }
    }
}
