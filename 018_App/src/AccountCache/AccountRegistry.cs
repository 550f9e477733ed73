/*
 * Keeps an in-memory directory of accounts and their users, built from account update messages and
 * queried by id, name, number, group, email and login. ApplyAccountMessage does most of the
 * writing: a message with status 2 takes the account out of the indexes, and any other status
 * creates the account if needed, fills it, links its user and raises a notification. Several
 * dictionaries index the same Account objects, so every add or remove has to touch each of them. A
 * sorted copy of all accounts is cached and marked stale when an account is added or removed.
 * Reset empties the indexes and disposes the old accounts on a background task.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using com.TalnoNor.Trading.util;
using hv;
using Trading.Orders;
using com.TalnoNor.Trading.cache;
using ap;
using System.Threading.Tasks;
using Accounts;

namespace AccountCache {
    /// <summary>
    /// All events are raised with the DataCache2 given to the constructor as sender.
    /// </summary>
    public class AccountRegistry : IAccountDirectory {
        /// <summary>
        /// Built from the same data cache in the constructor, exposed as Settings, and receives
        /// omnibus messages and Reset calls.
        /// </summary>
        private readonly AccountCache2 accountCache;
        /// <summary>
        /// First account created since construction or the last full Reset; its commission and swap
        /// plan ids are the baseline for sameCommissions.
        /// </summary>
        private Account firstAccount;
        private readonly DataCache2 cache;

        public IAccountProvider Settings => accountCache;

        /// <summary>
        /// Written by AttachUser under the message's UserPin and by SetUser; an entry is removed
        /// under User.Id when that user has no accounts left.
        /// </summary>
        private readonly ConcurrentDictionary<string, User> usersById = new ConcurrentDictionary<string, User>();
        /// <summary>
        /// Primary index keyed by the message's AccountId; AccountCount, HasAccounts and
        /// GetAllAccounts all read it.
        /// </summary>
        private readonly ConcurrentDictionary<string, Account> accountsById = new ConcurrentDictionary<string, Account>();
        /// <summary>
        /// Exact-case lookup holding one account per name, so a later account with the same name
        /// replaces the earlier entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, Account> accountsByName = new ConcurrentDictionary<string, Account>();
        /// <summary>
        /// Holds every account sharing a name, case-insensitively; keys are also lowercased on
        /// write and read, so "Demo" and "DEMO" share one list.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<Account>> accountListsByName =
            new ConcurrentDictionary<string, List<Account>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Group id maps to an inner dictionary keyed by account id, so an account appears at most
        /// once per group.
        /// </summary>
        private readonly ConcurrentDictionary<long, ConcurrentDictionary<string, Account>> accountsByGroup =
            new ConcurrentDictionary<long, ConcurrentDictionary<string, Account>>();
        /// <summary>
        /// Uses the default case-sensitive comparer, which is why callers lowercase the email
        /// before every read and write.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<Account>> accountsByEmail = new ConcurrentDictionary<string, List<Account>>();

        /// <summary>
        /// Stays true while each newly created account matches firstAccount's three commission ids
        /// and swap plan id; once false it is not recomputed until Reset.
        /// </summary>
        private bool sameCommissions = true;
        public event AccountChangedHandler AccountCreated;
        public event AccountChangedHandler AccountUpdated;
        public event AccountChangedHandler AccountDeleted;
        public event AccountChangedHandler UserChanged;
        public event AccountChangedHandler AccountsReloaded;

        /// <summary>
        /// Reports sameCommissions, so it is true until a new account's commission or swap plan ids
        /// differ from firstAccount's.
        /// </summary>
        public bool IsReadOnly => sameCommissions;

        /// <summary>
        /// Written on every non-removal message under the account's AccountId; cleared only by
        /// Reset, on both of its paths.
        /// </summary>
        private readonly ConcurrentDictionary<string, Account> accountsByNumber = new ConcurrentDictionary<string, Account>();

        public AccountRegistry(DataCache2 dataCache) {
            cache = dataCache;
            accountCache = new AccountCache2(dataCache);
        }

        /// <summary>
        /// With Utils.aatm set only the number index is cleared and all other state is kept.
        /// </summary>
        public void Reset() {
            if (Utils.aatm) {
                ClearAccountNumbers();
                return;
            }

            // The snapshot has to be taken before the clears below, otherwise GetAllAccounts would
            // return nothing to dispose.
            var disposableItems = new List<IDisposable>();
            disposableItems.AddRange(GetAllAccounts());

            usersById.Clear();
            accountsById.Clear();
            accountsByName.Clear();
            accountListsByName.Clear();
            accountsByNumber.Clear();
            accountsByGroup.Clear();
            accountsByEmail.Clear();
            accountCache.Reset();

            // These go back to their construction values so the next message stream rebuilds the
            // loading state and the commission baseline.
            IsLoaded = false;
            onlineCurrency = null;
            sameCommissions = true;
            firstAccount = null;

            // Null-conditional because sortedAccounts stays null until GetSortedAccounts first
            // runs.
            sortedAccounts?.Clear();

            // Disposal runs on a thread-pool task so Reset returns without waiting for the Dispose
            // calls.
            Task.Run(() => DisposeAll(disposableItems));
        }

        private void ClearAccountNumbers() {
            accountsByNumber.Clear();
        }


        /// <summary>
        /// An exception from one Dispose ends the loop and stays in the task that runs it.
        /// </summary>
        private static void DisposeAll(IEnumerable<IDisposable> items) {
            foreach (var disposable in items) {
                disposable.Dispose();
            }
        }

        public int AccountCount => accountsById.Count;

        private bool isLoaded = false;
        /// <summary>
        /// Set only inside ApplyAccountMessage, when online accounts with two different currencies
        /// have been seen; Reset sets it back to false.
        /// </summary>
        public bool IsLoaded {
            get => isLoaded;
            private set { isLoaded = value; }
        }

        /// <summary>
        /// Null until SelectAccount is called; Reset leaves it unchanged.
        /// </summary>
        private Account currentAccount = null;

        public Account CurrentAccount() => currentAccount;

        public void SelectAccount(Account account) {
            currentAccount = account;
        }

        /// <summary>
        /// An unknown name yields null, so the selection is cleared.
        /// </summary>
        public void SetSelectedAccount(string accountName) => SelectAccount(GetAccountByName(accountName));

        /// <summary>
        /// A missing id yields null; a null id makes the dictionary throw ArgumentNullException.
        /// </summary>
        public Account GetAccountById(string id) {
            accountsById.TryGetValue(id, out var account);
            return account;
        }

        public Account GetAccountByName(string name) {
            accountsByName.TryGetValue(name, out var account);
            return account;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so callers see later additions and
        /// removals; an unknown name gives a fresh empty list.
        /// </summary>
        public List<Account> GetAccountsByName(string name) {
            accountListsByName.TryGetValue(name.ToLower(), out var accounts);
            return accounts ?? new List<Account>();
        }

        /// <summary>
        /// Returns a snapshot of the group's accounts; an unknown group gives an empty list.
        /// </summary>
        public List<Account> GetAccountsByGroup(long groupId) {
            if (!accountsByGroup.TryGetValue(groupId, out var accountList)) {
                return new List<Account>();
            }

            return accountList.Values.ToList();
        }

        /// <summary>
        /// The email is lowercased to match AddToEmailIndex; the stored list itself is returned,
        /// and a fresh empty list when nothing matches.
        /// </summary>
        public List<Account> GetAccountsByEmail(string email) {
            if (!accountsByEmail.TryGetValue(email.ToLower(), out var accounts)) {
                return new List<Account>();
            }

            return accounts;
        }

        /// <summary>
        /// Scans every account for a user whose Pin equals id instead of consulting usersById; any
        /// exception during the scan is swallowed and yields null.
        /// </summary>
        public User GetUserById(string id) {
            try {
                foreach (Account acc in GetAllAccounts()) {
                    if (acc.User != null && acc.User.Pin == id) {
                        return acc.User;
                    }
                }
            }
            catch {
            }

            return null;
        }

        public User GetUserById2(string userId) => usersById.TryGetValue(userId, out var user) ? user : null;

        /// <summary>
        /// Overwrites any user already stored under the same id.
        /// </summary>
        public void SetUser(string userId, User user) => usersById[userId] = user;

        /// <summary>
        /// True only with two or more accounts; ApplyAccountMessage stores the negation in
        /// Utils.aatt.
        /// </summary>
        public bool HasAccounts() => accountsById.Count > 1;

        /// <summary>
        /// Null returns early because the dictionary would throw on a null key; a miss in
        /// accountsByNumber falls back to a linear scan comparing AccountId.
        /// </summary>
        public Account GetAccountByNumber(string number) {
            if (number == null) {
                return null;
            }

            accountsByNumber.TryGetValue(number, out var account);
            if (account != null) {
                return account;
            }

            foreach (Account acc in GetAllAccounts()) {
                if (acc.AccountId == number) {
                    return acc;
                }
            }

            return null;
        }

        /// <summary>
        /// A snapshot copy, so callers can iterate while messages change the index.
        /// </summary>
        public List<Account> GetAllAccounts() => accountsById.Values.ToList();


        /// <summary>
        /// Counts entries in usersById, not accounts.
        /// </summary>
        public int GetAccountCount() => usersById.Count;

        /// <summary>
        /// Distinct users are found with List.Contains, so the cost grows with the square of the
        /// account count; the result is ordered by UserComparer.
        /// </summary>
        public List<User> GetUsers() {
            var users = new List<User>(GetAllAccounts().Count);
            foreach (Account acc in GetAllAccounts()) {
                if (!users.Contains(acc.User)) {
                    users.Add(acc.User);
                }
            }

            users.Sort(new UserComparer());
            return users;
        }

        /// <summary>
        /// wasConnected ends true for a removed account and for a newly created one, and selects
        /// which notification method runs at the end; first marks an account created by this call.
        /// </summary>
        public void ApplyAccountMessage(AccountUpdateMessage message) {
            bool wasConnected = false;
            Account account = GetAccountById(message.AccountId);

            bool first = false;

            // The removal uses the name, email and group carried by the message, not values stored
            // on the account; for an unknown id only the axlm call and the Utils.aatt update run
            // and no event is raised.
            if (message.Status == 2) {
                if (account != null) {
                    wasConnected = true;
                    accountsById.TryRemove(message.AccountId, out _);
                    accountsByName.TryRemove(message.AccountName, out _);
                    RemoveFromEmailIndex(message, account);
                    RemoveFromNameIndex(message, account);
                    if (message.GroupId != null) {
                        if (accountsByGroup.TryGetValue(message.GroupId.Value, out var groupAccounts)) {
                            groupAccounts.TryRemove(message.AccountId, out _);
                        }
                    }

                    sortedCacheValid = false;
                }

                // The user loses this account and leaves usersById once it owns none.
                if (account != null && account.User != null) {
                    account.User.Accounts.Remove(account);
                    if (account.User.Accounts.Count == 0) {
                        usersById.TryRemove(account.User.Id, out _);
                    }
                }

                if (cache.axmk && cache.axlm != null) {
                    cache.axlm.vka();
                }

                // Kept in step with every message, so it is true with zero or one account.
                Utils.aatt = !HasAccounts();

                if (wasConnected) {
                    OnAccountRemoved(account);
                }

                return;
            }

            bool existsBefore = false;

            // An unknown account whose message has no UserName is accepted only for the name
            // OFFLINE-USER, or when some existing account's user already has the message's
            // UserPin; otherwise the message is dropped with no changes made.
            if (account == null) {
                if (message.UserName == null && message.AccountName != "OFFLINE-USER") {
                    if (message.UserPin == null) {
                        return;
                    }

                    if (GetUserById(message.UserPin) == null) {
                        return;
                    }
                }

                // The account enters every index before FillAccount runs, so a lookup can find it
                // while its fields still have their defaults.
                account = new Account(cache);
                accountsById[message.AccountId] = account;
                accountsByName[message.AccountName] = account;
                AddToEmailIndex(message, account);
                AddToNameIndex(message, account);
                if (message.GroupId != null) {
                    // GetOrAdd keeps an entry already stored for this account id in the group
                    // instead of replacing it.
                    accountsByGroup.GetOrAdd(message.GroupId.Value, new ConcurrentDictionary<string, Account>())
                        .GetOrAdd(message.AccountId, account);
                }
                sortedCacheValid = false;

                // existsBefore marks an account created by this call; later it triggers the
                // cache.axlm.vka() call.
                existsBefore = true;
                wasConnected = true;
                first = true;
                // Only the first account created since Reset becomes the commission baseline.
                if (firstAccount == null) {
                    firstAccount = account;
                }
            }

            // Stays -1 when the account has no user yet, which suppresses the status-change
            // notification at the end.
            int oldUserStatusValue = -1;
            if (account.User != null) {
                oldUserStatusValue = account.User.Status;
            }

            // Accounts that already existed are skipped entirely when the login filter matches
            // them; newly created ones are always filled.
            if (!first && IsFilteredOut(account)) {
                return;
            }

            // Evaluated before FillAccount, so the comparison sees the account's previous
            // AssetSharesNames.
            bool needAssetUpdate = NeedsAssetUpdate(account, message);

            account.AccountId = message.AccountId;

            AttachUser(message, account);

            account.FillAccount(message);

            // Only new accounts are compared, and only while the flag is still true. Example:
            // firstAccount has commission ids 5, 6, 7 and swap plan 1; a new account with 5, 6, 7
            // and swap plan 2 sets the flag false. The first account is compared with itself and
            // keeps it true.
            if (first && sameCommissions) {
                bool temp = firstAccount.CommisionId == account.CommisionId && firstAccount.CommisionId2 == account.CommisionId2 &&
                            firstAccount.CommisionId3 == account.CommisionId3;
                sameCommissions = temp && firstAccount.SwapPlanId == account.SwapPlanId;
            }

            // With nothing missing, AccountsReloaded fires synchronously; otherwise a background
            // task requests each missing instrument and raises it only after all requests return.
            if (needAssetUpdate) {
                List<TradableRoute> instrumentKeys = GetMissingInstruments(account.AssetSharesNames);
                if (instrumentKeys.Count == 0) {
                    OnAssetSharesLoaded(account);
                }
                else {
                    Task.Factory.StartNew(() => {
                        instrumentKeys.ForEach(x => {
                            cache.Instruments.GetInstrumentByTradableIdRouteId(x.TradableId, x.RouteId);
                        });
                        OnAssetSharesLoaded(account);
                    });
                }
            }

            // Keyed by the id just copied from the message, so the number index follows every
            // non-removal update.
            accountsByNumber[account.AccountId] = account;
            // Runs only for newly created accounts, as the removal branch does for removed ones.
            if (existsBefore && cache.axmk && cache.axlm != null) {
                cache.axlm.vka();
            }

            // Before loading is flagged, the first online account with a currency sets
            // onlineCurrency, and a later online account with another currency sets IsLoaded.
            // Example: USD then USD keeps it false; USD then EUR makes it true.
            if (!IsLoaded && account.AccountType == eAccountType.OnlineAccount) {
                if (string.IsNullOrEmpty(onlineCurrency)) {
                    onlineCurrency = account.Currency;
                }
                else if (account.Currency != onlineCurrency) {
                    IsLoaded = true;
                }
            }

            Utils.aatt = !HasAccounts();

            if (wasConnected) {
                OnAccountUpdated(account);
            }
            else {
                OnAccountAdded(account);
            }

            // Raised only when the account already had a user and that user's Status differs from
            // its value before this message.
            if (oldUserStatusValue != -1 && oldUserStatusValue != account.User.Status) {
                OnAccountStatusChanged(account);
            }
        }

        /// <summary>
        /// No filter means nothing is filtered out; the non-short-circuit | runs both checks even
        /// when the first already matches.
        /// </summary>
        private bool IsFilteredOut(Account acc) {
            AccountFilterProvider loginFilter = cache.axlm.axor;
            if (loginFilter == null) {
                return false;
            }

            bool flag1 = loginFilter.IsAccountSelected(acc, false);
            bool flag2 = loginFilter.CheckAccount(acc, true);
            return flag1 | flag2;
        }

        /// <summary>
        /// Null or empty names are not indexed; keys are lowercased the same way as in
        /// RemoveFromNameIndex and GetAccountsByName.
        /// </summary>
        private void AddToNameIndex(AccountUpdateMessage message, Account acc) {
            if (string.IsNullOrEmpty(message.AccountName)) {
                return;
            }

            string lowerAccountTypeString = message.AccountName.ToLower();
            List<Account> accounts;
            if (!accountListsByName.TryGetValue(lowerAccountTypeString, out accounts)) {
                accounts = new List<Account>();
                accountListsByName[lowerAccountTypeString] = accounts;
            }

            accounts.Add(acc);

        }

        /// <summary>
        /// Removes the account by reference and drops the key once the list is empty.
        /// </summary>
        private void RemoveFromNameIndex(AccountUpdateMessage message, Account acc) {
            if (string.IsNullOrEmpty(message.AccountName)) {
                return;
            }

            string lowerAccountName = message.AccountName.ToLower();
            if (!accountListsByName.TryGetValue(lowerAccountName, out List<Account> accounts)) {
                return;
            }

            accounts.Remove(acc);

            if (accounts.Any()) {
                return;
            }

            accountListsByName.TryRemove(lowerAccountName, out _);
        }

        /// <summary>
        /// Lowercasing lets emails that differ only in case share one list in the case-sensitive
        /// dictionary.
        /// </summary>
        private void AddToEmailIndex(AccountUpdateMessage message, Account acc) {
            if (string.IsNullOrEmpty(message.Email)) {
                return;
            }

            string email = message.Email.ToLower();
            List<Account> accounts;
            if (!accountsByEmail.TryGetValue(email, out accounts)) {
                accounts = new List<Account>();
                accountsByEmail[email] = accounts;
            }

            accounts.Add(acc);
        }

        /// <summary>
        /// Mirrors AddToEmailIndex: removes by reference and drops the key once the last account is
        /// gone.
        /// </summary>
        private void RemoveFromEmailIndex(AccountUpdateMessage message, Account acc) {
            if (string.IsNullOrEmpty(message.Email)) {
                return;
            }

            string lowerEmail = message.Email.ToLower();

            if (!accountsByEmail.TryGetValue(lowerEmail, out List<Account> accounts)) {
                return;
            }

            accounts.Remove(acc);

            if (accounts.Any()) {
                return;
            }

            accountsByEmail.TryRemove(lowerEmail, out _);
        }

        /// <summary>
        /// An account without a user is linked to the user stored under UserPin, or to a new User
        /// built from the message, whose id falls back to AccountId when UserPin is null; creating
        /// a user needs Status and GroupId in the message, since .Value throws on null. An account
        /// that already has a user only takes whichever of Status, ClientType and GroupId the
        /// message carries.
        /// </summary>
        private void AttachUser(AccountUpdateMessage mess, Account acc) {
            User user = acc.User;
            if (user == null) {
                user = GetUserById2(mess.UserPin);
                if (user == null) {
                    string name = mess.UserName;
                    user = new User(mess.UserPin ?? mess.AccountId, mess.Status.Value, name, mess.Email,
                        mess.GroupId.Value, acc.DataCache);
                    if (mess.UserClientType != null) {
                        user.ClientType = mess.UserClientType.Value;
                    }

                    SetUser(mess.UserPin, user);
                }

                user.Accounts.Add(acc);
                acc.User = user;
                return;
            }

            if (mess.Status != null) {
                user.Status = mess.Status.Value;
            }

            if (mess.UserClientType != null) {
                user.ClientType = mess.UserClientType.Value;
            }

            if (mess.GroupId != null) {
                user.GroupId = mess.GroupId.Value;
            }
        }

        /// <summary>
        /// Called only from the status-2 branch of ApplyAccountMessage, with the removed account.
        /// </summary>
        private void OnAccountRemoved(Account acc) {
            if (AccountCreated != null) {
                AccountCreated(cache, acc);
            }
        }

        /// <summary>
        /// True when the message carries asset share names that differ in content or order from the
        /// account's, or the account has none yet, or when it carries any visibility asset
        /// identifiers. Example: account [A, B] and message [B, A] fail SequenceEqual, so the
        /// result is true.
        /// </summary>
        private bool NeedsAssetUpdate(Account acc, AccountUpdateMessage message) {
            if (message.AssetShareNames != null) {
                if (acc.AssetSharesNames == null ||
                    !message.AssetShareNames.SequenceEqual(acc.AssetSharesNames)) {
                    return true;
                }
            }

            if (message.VisibilityAssetIdentifiers != null && message.VisibilityAssetIdentifiers.Count > 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works only when the instrument list is non-fixed and names are given; names that
        /// cache.vcb cannot resolve and assets with TradableId "-1" are skipped, and each asset
        /// whose instrument is not loaded yet adds a TradableRoute.
        /// </summary>
        private List<TradableRoute> GetMissingInstruments(List<string> assetsNames) {
            List<TradableRoute> result = new List<TradableRoute>();
            if (cache.Instruments.NonFixedList && assetsNames?.Count > 0) {
                foreach (string assetName in assetsNames) {
                    Asset asset = cache.vcb(assetName);
                    if (asset == null || asset.TradableId == "-1") {
                        continue;
                    }

                    Instrument instrument =
                        cache.Instruments.GetInstrumentByTradableIdRouteId(asset.TradableId, asset.RouteId);
                    if (instrument == null) {
                        result.Add(new TradableRoute(asset.TradableId, asset.RouteId));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Suppressed while cache.axmk is false or when acc is null.
        /// </summary>
        protected void OnAccountUpdated(Account acc) {
            if (AccountUpdated != null && cache.axmk && acc != null) {
                AccountUpdated(cache, acc);
            }
        }

        /// <summary>
        /// May be called from a background task, so handlers can run off the caller's thread.
        /// </summary>
        protected void OnAssetSharesLoaded(Account acc) {
            AccountsReloaded?.Invoke(cache, acc);
        }

        protected void OnAccountAdded(Account acc) {
            if (AccountDeleted != null) {
                AccountDeleted(cache, acc);
            }
        }

        /// <summary>
        /// Lets outside code raise the same notification that ApplyAccountMessage raises for an
        /// existing account.
        /// </summary>
        public void NotifyAccountAdded(Account account) {
            OnAccountAdded(account);
        }

        protected void OnAccountStatusChanged(Account acc) {
            if (UserChanged != null) {
                UserChanged(cache, acc);
            }
        }

        /// <summary>
        /// Any exception while copying is logged through Utils.abmf and yields an empty list
        /// instead.
        /// </summary>
        public List<Account> GetAccounts() {
            List<Account> accounts;
            try {
                lock (accountsById) {
                    accounts = new List<Account>(accountsById.Values);
                }
            }
            catch {
                accounts = new List<Account>();
                Utils.abmf("DAccounts::getAccountsCopy", "Can't get accounts from datacache", LogEntryType.Error);
            }

            return accounts;
        }

        public void ProcessOmnibus(AccountOmnibusMessage accountOmnibusMessage) {
            accountCache.ApplyOmnibusMessage(accountOmnibusMessage);
        }

        /// <summary>
        /// Walks the cached sorted order. addMAM false drops accounts whose visibility is exactly
        /// Masked; addLinked false drops accounts owned by cache.axle.bbgs, compared by reference,
        /// or flagged InLinkedWorkspace; addSpread false drops spread-panel accounts only while
        /// Utils.aati is set. An exception ends the walk and returns what was collected so far.
        /// </summary>
        public List<Account> GetAccountsFiltered(bool addMAM = true, bool addLinked = true, bool addSpread = false) {
            List<Account> copy = new List<Account>();
            try {
                var workspaceSplit = Utils.aati;
                User user = cache.axle.bbgs;
                foreach (Account account in GetSortedAccounts()) {
                    if (!addMAM && account.AccountVisibilityFlag == AccountVisibility.Masked) {
                        continue;
                    }

                    if (!addLinked && ((object)account.User == (object)user || account.AccountVisibilityFlag.HasFlag(AccountVisibility.InLinkedWorkspace))) {
                        continue;
                    }

                    if (!addSpread && workspaceSplit && account.IsAccountForSpreadPanel) {
                        continue;
                    }
                    copy.Add(account);
                }
            }
            catch {
            }

            return copy;
        }

        /// <summary>
        /// Takes distinct users by Login from the default filtered list, which excludes
        /// spread-panel accounts when Utils.aati is set; the first user seen for a login wins, and
        /// the result follows the default string order of the logins.
        /// </summary>
        public List<User> ListUsers() {
            List<string> list1 = new List<string>();
            Dictionary<string, User> dictionary = new Dictionary<string, User>();
            List<Account> accountsCopy = GetAccountsFiltered(true, true);
            for (int index = 0; index < accountsCopy.Count; ++index) {
                if (accountsCopy[index].User != null && !list1.Contains(accountsCopy[index].User.Login)) {
                    list1.Add(accountsCopy[index].User.Login);
                    dictionary[accountsCopy[index].User.Login] = accountsCopy[index].User;
                }
            }

            list1.Sort();
            var list2 = new List<User>();
            for (int index = 0; index < list1.Count; ++index) {
                list2.Add(dictionary[list1[index]]);
            }

            return list2;
        }

        /// <summary>
        /// Linear scan returning the first user with a matching Login; exceptions are swallowed and
        /// no match gives null.
        /// </summary>
        public User GetUserByLogin(string login) {
            try {
                foreach (Account acc in GetAllAccounts()) {
                    if (acc.User != null && acc.User.Login == login) {
                        return acc.User;
                    }
                }
            }
            catch {
            }

            return null;
        }

        /// <summary>
        /// Set to false only when ApplyAccountMessage adds or removes an account; field updates
        /// keep the cached order.
        /// </summary>
        private bool sortedCacheValid = false;
        private List<Account> sortedAccounts;

        /// <summary>
        /// When the cache is stale, accountsById is re-sorted with AccountComparer and stored; when
        /// it is valid, a fresh copy is returned so callers cannot reorder the cache.
        /// </summary>
        private List<Account> GetSortedAccounts() {
            if (sortedCacheValid) {
                return new List<Account>(sortedAccounts);
            }

            List<Account> copy = GetAllAccounts();
            copy.Sort(new AccountComparer());
            sortedAccounts = copy;
            sortedCacheValid = true;

            return copy;
        }

        /// <summary>
        /// Currency of the first online account seen while loading; Reset sets it back to null.
        /// </summary>
        private string onlineCurrency;
    }
}
