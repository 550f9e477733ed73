/*
 * Presents every DataCache2 in a MultiDataCache as one IAccountDirectory by asking each cache's
 * axlq in turn, reading the list from _multiDataCache.axoe afresh on each call. Lists are
 * concatenated, counts summed, and single lookups return the first cache's hit in list order.
 * Attach subscribes to one cache's five change events and re-raises them through this object's
 * events with the original sender and account. The selected account lives only in this object and
 * is never passed down to the caches.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;
using System.Linq;
using hv;


namespace AccountCache
{
    public class AggregatedDataCache : IAccountDirectory
    {
        /// <summary>
        /// These events fire only for caches passed to Attach; the sender is the DataCache2 that
        /// raised the inner event, not this aggregate.
        /// </summary>
        public event AccountChangedHandler AccountCreated;
        public event AccountChangedHandler AccountsReloaded;
        public event AccountChangedHandler AccountUpdated;
        public event AccountChangedHandler AccountDeleted;
        public event AccountChangedHandler UserChanged;

        /// <summary>
        /// Only the MultiDataCache reference is kept, so caches added to its axoe list later are
        /// included in every later query.
        /// </summary>
        public AggregatedDataCache(MultiDataCache multiDataCache)
        {
            _multiDataCache = multiDataCache;
            _isReadOnly = true;
        }

        /// <summary>
        /// Always true, because the constructor is the only place that assigns _isReadOnly.
        /// </summary>
        public bool IsReadOnly => _isReadOnly;
        /// <summary>
        /// Returns null when DCache is null; otherwise the settings come only from DCache.axlq, not
        /// from the caches in DataCaches.
        /// </summary>
        public Accounts.IAccountProvider Settings
        {
            get
            {
                if (_multiDataCache.DCache == null)
                {
                    return null;
                }
                return _multiDataCache.DCache.axlq.Settings;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so each enumeration below walks whatever
        /// caches the list holds at that moment.
        /// </summary>
        private List<DataCache2> DataCaches
        {
            get
            {
                return _multiDataCache.axoe;
            }
        }

        /// <summary>
        /// True as soon as any single cache reports HasAccounts. Otherwise it counts the caches
        /// that hold exactly one account and returns true once two of them do. For example, caches
        /// with AccountCount 1, 0 and 1, none reporting HasAccounts, give num 1 and then 2, so the
        /// result is true. An empty list gives false.
        /// </summary>
        public bool HasAccounts()
        {
            try
            {

                // Counts caches whose AccountCount is exactly 1; caches holding zero or several
                // accounts add nothing here.
                int num = 0;
                using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DataCache2 dataCache = enumerator.Current;
                        if (dataCache.axlq.HasAccounts())
                        {
                            return true;
                        }
                        if (dataCache.axlq.AccountCount == 1)
                        {
                            num++;
                        }
                        if (num > 1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                // Any exception during the walk, including one thrown by a cache, is reported as
                // having accounts.
                return true;
            }
        }

        /// <summary>
        /// Returns the account last passed to SelectAccount, or null before any selection.
        /// </summary>
        public Account CurrentAccount()
        {
            return _currentAccount;
        }

        public void SelectAccount(Account account)
        {
            _currentAccount = account;
        }

        /// <summary>
        /// An unknown, null or empty name makes GetAccountByName return null, which clears the
        /// current selection.
        /// </summary>
        public void SetAccount(string accountName)
        {
            SelectAccount(GetAccountByName(accountName));
        }

        /// <summary>
        /// Concatenates each cache's accounts in DataCaches order and does not remove an account
        /// that appears in more than one cache.
        /// </summary>
        public List<Account> GetAllAccounts()
        {
            List<Account> list = new List<Account>();
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    list.AddRange(dataCache.axlq.GetAllAccounts());
                }
            }
            return list;
        }

        public List<Account> GetAccounts()
        {
            List<Account> list = new List<Account>();
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    list.AddRange(dataCache.axlq.GetAccounts());
                }
            }
            return list;
        }

        /// <summary>
        /// Sums AccountCount over all caches; for example, caches holding 3, 0 and 2 accounts give
        /// 5.
        /// </summary>
        public int AccountCount
        {
            get
            {
                int num = 0;
                using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DataCache2 dataCache = enumerator.Current;
                        num += dataCache.axlq.AccountCount;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// True when at least one cache is loaded, so other caches may still be loading.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.axlq.IsLoaded)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A null or empty id returns null without querying any cache; otherwise the first cache in
        /// list order that finds the id wins.
        /// </summary>
        public Account GetAccountById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    Account account = dataCache.axlq.GetAccountById(id);
                    if (account != null)
                    {
                        return account;
                    }
                }
            }
            return null;
        }

        public Account GetAccountByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    Account account = dataCache.axlq.GetAccountByName(name);
                    if (account != null)
                    {
                        return account;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first cache's non-empty result unchanged rather than merging. If cache A has
        /// two matches and cache B has one, only A's two are returned. With no match anywhere the
        /// result is a new empty list. The group and email lookups below follow the same rule.
        /// </summary>
        public List<Account> GetAccountsByName(string name)
        {
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    List<Account> list = dataCache.axlq.GetAccountsByName(name);
                    if (list.Any<Account>())
                    {
                        return list;
                    }
                }
            }
            return new List<Account>();
        }

        public List<Account> GetAccountsByGroup(long groupId)
        {
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    List<Account> list = dataCache.axlq.GetAccountsByGroup(groupId);
                    if (list.Any<Account>())
                    {
                        return list;
                    }
                }
            }
            return new List<Account>();
        }

        public List<Account> GetAccountsByEmail(string email)
        {
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    List<Account> list = dataCache.axlq.GetAccountsByEmail(email);
                    if (list.Any<Account>())
                    {
                        return list;
                    }
                }
            }
            return new List<Account>();
        }

        public User GetUserById(string userId)
        {
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    User user = dataCache.axlq.GetUserById(userId);
                    if (user != null)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The loop stops at the first cache that finds the number; if none does, account keeps the
        /// last cache's null, and an empty cache list also gives null.
        /// </summary>
        public Account GetAccountByNumber(string number)
        {
            Account account = null;
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    account = dataCache.axlq.GetAccountByNumber(number);
                    if (account != null)
                    {
                        break;
                    }
                }
            }
            return account;
        }

        /// <summary>
        /// Sums each cache's GetAccountCount, in the same way as the AccountCount property sums
        /// AccountCount.
        /// </summary>
        public int GetAccountCount()
        {
            int num = 0;
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    num += dataCache.axlq.GetAccountCount();
                }
            }
            return num;
        }

        /// <summary>
        /// Concatenates GetUsers from every cache; ListUsers below does the same with each cache's
        /// ListUsers.
        /// </summary>
        public List<User> GetUsers()
        {
            List<User> list = new List<User>();
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    list.AddRange(dataCache.axlq.GetUsers());
                }
            }
            return list;
        }

        /// <summary>
        /// Passes the originating cache through as sender so listeners can tell which cache created
        /// the account.
        /// </summary>
        private void OnAccountCreated(DataCache2 sender, Account acc)
        {
            if (AccountCreated != null)
            {
                AccountCreated(sender, acc);
            }
        }

        /// <summary>
        /// Each call adds another set of handlers, so attaching the same cache twice raises each of
        /// its events twice here.
        /// </summary>
        public void Attach(DataCache2 dataCache)
        {
            dataCache.axlq.AccountCreated += new AccountChangedHandler(OnAccountCreated);
            dataCache.axlq.AccountsReloaded += new AccountChangedHandler(OnAccountsReloaded);
            dataCache.axlq.UserChanged += new AccountChangedHandler(OnUserChanged);
            dataCache.axlq.AccountDeleted += new AccountChangedHandler(OnAccountDeleted);
            dataCache.axlq.AccountUpdated += new AccountChangedHandler(OnAccountUpdated);
        }

        private void OnAccountsReloaded(DataCache2 sender, Account acc)
        {
            AccountsReloaded?.Invoke(sender, acc);
        }

        private void OnUserChanged(DataCache2 sender, Account acc)
        {
            if (UserChanged != null)
            {
                UserChanged(sender, acc);
            }
        }

        private void OnAccountDeleted(DataCache2 sender, Account acc)
        {
            if (AccountDeleted != null)
            {
                AccountDeleted(sender, acc);
            }
        }

        private void OnAccountUpdated(DataCache2 sender, Account acc)
        {
            if (AccountUpdated != null)
            {
                AccountUpdated(sender, acc);
            }
        }

        /// <summary>
        /// The flags are passed unchanged to every cache, and the results are concatenated in list
        /// order.
        /// </summary>
        public List<Account> GetAccountsFiltered(bool addMAM = true, bool addLinked = true, bool addSpread = false)
        {
            List<Account> list = new List<Account>();
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    list.AddRange(dataCache.axlq.GetAccountsFiltered(addMAM, addLinked, addSpread));
                }
            }
            return list;
        }

        public List<User> ListUsers()
        {
            List<User> list = new List<User>();
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    list.AddRange(dataCache.axlq.ListUsers());
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first user found in list order, or null when no cache knows the login or the
        /// list is empty.
        /// </summary>
        public User GetUserByLogin(string login)
        {
            using (List<DataCache2>.Enumerator enumerator = this.DataCaches.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataCache2 dataCache = enumerator.Current;
                    User user = dataCache.axlq.GetUserByLogin(login);
                    if (user != null)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The cache list is read through this reference on every query, and _currentAccount is
        /// changed only by SelectAccount.
        /// </summary>
        private MultiDataCache _multiDataCache;
        private bool _isReadOnly;
        private Account _currentAccount;
    }
}
