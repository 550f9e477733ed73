/*
 * Filters which trading accounts are shown and refreshed, by email, account name or user group,
 * and flags accounts that break balance, margin or execution-scheme limits. RefreshAsync debounces
 * calls, takes a static one-slot lock and sends a node query and a group query for the selected
 * accounts. The lock is not released there: static counters record outstanding work,
 * HandleAccountRemoved and the Release methods count it down, and TryFinishRefresh releases the
 * lock and raises CacheCleared once both counters reach zero. Limit setters raise NotifyChanged,
 * and CheckAccount caches the limit result per account id.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using bq;
using fz;
using com.TalnoNor.Trading.cache;
using gq;
using hv;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    public class AccountFilterProvider
    {
        /// <summary>
        /// A limit only takes part in ViolatesLimits and NotifyChanged when its aaik is true; aail
        /// holds the compared value.
        /// </summary>
        private BalanceLimit minProjBalance = new BalanceLimit(false, 0);
        /// <summary>
        /// Bounds given to the property editor for the three balance limits in FilterProperties.
        /// </summary>
        public const double NoLowerLimit = -9.99999999999e11;
        public const double NoUpperLimit = 9.99999999999e11;

        private BalanceLimit maxProjBalance = new BalanceLimit(false, 0);
        private BalanceLimit maintMarginAbove = new BalanceLimit(false, 0);
        /// <summary>
        /// The value -1 means no execution-scheme condition; NotifyChanged and ViolatesLimits both
        /// test for it.
        /// </summary>
        private OrderExecutionScheme abBook = (OrderExecutionScheme)(-1);
        /// <summary>
        /// Static and so shared by every provider; DateTime.MinValue means no refresh is in
        /// progress, which IsOpenTimeAfterRefresh treats as letting every open time pass.
        /// </summary>
        private static DateTime lastRefreshTime = DateTime.MinValue;
        private static SemaphoreSlim refreshLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// A value of -1 in this bag stands for all groups in GetAccountsForMode and
        /// IsAccountSelected.
        /// </summary>
        private ConcurrentBag<long> selectedGroupIds = new ConcurrentBag<long>();
        private string filterText;
        private static TerminalMode defaultSelectionMode;

        private readonly MultiDataCache multiDataCache;

        public event Action<bool> FilterActiveChanged;
        /// <summary>
        /// Outstanding work for the current refresh; AddPendingNodes raises both by the same
        /// amount, and the lock is released only when both are zero.
        /// </summary>
        private static int pendingGroups;
        private static int pendingNodes;
        /// <summary>
        /// Ids returned by the last queries, matched in HandleAccountRemoved and cleared when the
        /// refresh finishes.
        /// </summary>
        private static List<string> groupQueryIds = new List<string>();
        private static List<string> nodeQueryIds = new List<string>();
        private DataFilterType selectionMode;

        private CancellationTokenSource refreshCancellation;

        private List<Account> selectedAccounts = new List<Account>();

        /// <summary>
        /// Ids whose last CheckAccount evaluation broke a limit; read back when CheckAccount is
        /// called without shouldUpdate.
        /// </summary>
        private readonly HashSet<string> flaggedAccountIds = new HashSet<string>();

        public AccountFilterProvider(MultiDataCache multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        /// <summary>
        /// Each call cancels the delay of the previous call, so within a 300 ms burst only the last
        /// call goes on to query.
        /// </summary>
        public async Task RefreshAsync()
        {
            this.refreshCancellation?.Cancel();
            this.refreshCancellation = new CancellationTokenSource();

            try
            {
                await Task.Delay(300, this.refreshCancellation.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            // Returns before the lock is taken when no provider is registered or filtering is off,
            // so there is nothing to release.
            if (global::hv.AppContext.axjs.ugo.axor == null || this.SelectionMode == DataFilterType.None) return;
            // Released in TryFinishRefresh, not in this method, so a second refresh waits here
            // until the first one's counters reach zero.
            await refreshLock.WaitAsync();

            try
            {
                this.multiDataCache.DCache.axlz.wbb();

                List<Account> accs = this.GetSelectedAccounts();
                if (!accs.Any())
                {
                    // With no accounts nothing is queried; adding zero leaves the counters
                    // unchanged, so TryFinishRefresh releases the lock at once if no earlier work
                    // is pending.
                    AddPendingNodes(0);
                    TryFinishRefresh();
                    return;
                }

                List<string> allClusterNodes = accs
                    .Select(a => a.ClusterNode)
                    .Distinct()
                    .ToList();

                int[] allGroupsIds = accs
                    .Select(a => a.User.GroupId)
                    .Distinct()
                    .ToArray();
                // The node count is added to both counters before the queries are sent, e.g.
                // accounts on two distinct nodes set both counters to 2.
                AddPendingNodes(allClusterNodes.Count);
                lastRefreshTime = DateTime.UtcNow;

                // A single account id is passed only when exactly one account is selected;
                // otherwise an empty string is sent.
                var accountId = accs.Count == 1 ? accs.FirstOrDefault().AccountId : "";
                var nodeQuery = new NodeQuery(allGroupsIds)
                {
                    azpb = allClusterNodes,
                    azpa = accountId,
                };
                multiDataCache.DCache.uxz(nodeQuery);

                nodeQueryIds = nodeQuery.aitc();

                var groupQuery = new GroupQuery(allGroupsIds)
                {
                    azpb = allClusterNodes,
                    azpa = accountId,
                };

                multiDataCache.DCache.uxz(groupQuery);

                groupQueryIds = groupQuery.aitc();
            }
            catch (Exception)
            {
                // When a failure happens partway through, this still tries to finish. The counters
                // are cleared first so the lock is released.
                pendingGroups = 0;
                pendingNodes = 0;
                TryFinishRefresh();
            }
        }

        public ConcurrentBag<long> SelectedGroupIds
        {
            get => selectedGroupIds;
            set => selectedGroupIds = value;
        }

        public string FilterText
        {
            get => filterText;
            set => filterText = value;
        }

        public static bool IsEnabled => DefaultSelectionMode != TerminalMode.None;

        public DataFilterType SelectionMode
        {
            get => selectionMode;
            set
            {
                selectionMode = value;
                // Reflects the static default mode, not the value just set.
                global::AccountCache.FeatureFlags.LinkedWorkspaceOverride = IsEnabled;
            }
        }

        public static TerminalMode DefaultSelectionMode
        {
            get => defaultSelectionMode;
            set => defaultSelectionMode = value;
        }

        /// <summary>
        /// Maps the terminal-wide default to a filter type; PerTrader filters by account name and
        /// unknown values fall back to None.
        /// </summary>
        public static DataFilterType ToSelectionMode()
        {
            switch (DefaultSelectionMode)
            {
                case TerminalMode.None: return DataFilterType.None;
                case TerminalMode.PerTrader: return DataFilterType.ByAccountName;
                case TerminalMode.ByUserGroup: return DataFilterType.ByUserGroup;
                default: return DataFilterType.None;
            }
        }

        /// <summary>
        /// Like the other setters, it raises NotifyChanged only when the value actually changes.
        /// </summary>
        private void SetMinProjBalance(BalanceLimit value)
        {
            if (minProjBalance.Equals(value)) return;

            minProjBalance = value;
            NotifyChanged();
        }

        public void SetMaxProjBalance(BalanceLimit value)
        {
            if (maxProjBalance == value) return;

            maxProjBalance = value;
            NotifyChanged();
        }

        public void SetMaintMarginAbove(BalanceLimit value)
        {
            if (maintMarginAbove == value) return;

            maintMarginAbove = value;
            NotifyChanged();
        }

        public void SetAbBook(OrderExecutionScheme value)
        {
            if (abBook == value) return;

            abBook = value;
            NotifyChanged();
        }

        /// <summary>
        /// The static SettingsChanged fires on every call; FilterActiveChanged receives true when
        /// any limit is enabled or an execution scheme is chosen.
        /// </summary>
        public void NotifyChanged()
        {
            SettingsChanged?.Invoke();

            var areUserAndConditionsSet = minProjBalance.aaik
                                          || maxProjBalance.aaik
                                          || maintMarginAbove.aaik
                                          || abBook != (OrderExecutionScheme)(-1);

            FilterActiveChanged?.Invoke(areUserAndConditionsSet);
        }

        public bool IsFilterTextEmpty
        {
            get { return string.IsNullOrWhiteSpace(FilterText); }
        }

        public bool HasNoSelectedGroups
        {
            get { return !SelectedGroupIds.Any(); }

        }

        /// <summary>
        /// One explicitly selected account that is not the all-accounts lookup is returned as is;
        /// otherwise accounts are found by the current mode.
        /// </summary>
        public List<Account> GetSelectedAccounts()
        {
            if (this.SelectionMode == DataFilterType.None)
            {
                return new List<Account>();
            }
            else if (this.SelectedAccounts.Count == 1 && !Account.IsAllLookupAccount(this.SelectedAccounts))
            {
                return this.SelectedAccounts;
            }

            return this.GetAccountsForMode();
        }

        public List<Account> GetAccountsForMode()
        {
            switch (this.SelectionMode)
            {
                // The filter text is lower-cased for the email lookup but passed unchanged for the
                // account-name lookup.
                case DataFilterType.ByEmail:
                    return !this.IsFilterTextEmpty
                        ? this.multiDataCache.DCache.axlq.mAwB(this.FilterText.ToLower())
                        : new List<Account>();
                case DataFilterType.ByAccountName:
                    return !this.IsFilterTextEmpty
                        ? this.multiDataCache.DCache.axlq.lgwB(this.FilterText)
                        : new List<Account>();
                // An empty group selection gives no accounts, -1 gives all accounts, and otherwise
                // each group's accounts are joined, e.g. groups {3, 5} yield group 3's accounts
                // followed by group 5's.
                case DataFilterType.ByUserGroup:
                    return !this.HasNoSelectedGroups
                        ? this.SelectedGroupIds.Any(id => id == -1)
                        ? this.multiDataCache.DCache.axlq.invoke()
                        : this.SelectedGroupIds.SelectMany(this.multiDataCache.DCache.axlq.lwwB).ToList()
                        : new List<Account>();
            }
            return new List<Account>();
        }

        public List<Account> SelectedAccounts
        {
            get { return this.selectedAccounts; }
            internal set { this.selectedAccounts = value; }
        }
        public static bool AreCountersZero
        {
            get { return pendingGroups == 0 && pendingNodes == 0; }
        }

        public static event Action CacheCleared;
        public static event Action SettingsChanged;

        public static void AddPendingNodes(int nodesCount)
        {
            pendingGroups += nodesCount;
            pendingNodes += nodesCount;
        }

        /// <summary>
        /// A true result means the account does not match the filter; ShouldHideAccount uses it to
        /// hide the account. A null account counts as not matching.
        /// </summary>
        internal bool IsAccountSelected(Account account, bool ignoreLinkedAccounts = false)
        {
            if (!IsEnabled) return false;

            if (this.SelectionMode == DataFilterType.None) return false;

            if (account == null) return true;

            // With one specific account selected, any other account is excluded unless
            // ignoreLinkedAccounts is set.
            if (!ignoreLinkedAccounts && this.SelectedAccounts.Count == 1 && !Account.IsAllLookupAccount(this.SelectedAccounts)
                && account.AccountId != this.SelectedAccounts.First().AccountId)
            {
                return true;
            }

            switch (this.SelectionMode)
            {
                case DataFilterType.ByEmail:
                    string email = account.User.Email.ToLower();
                    if (!this.GetSelectedAccounts().Any(acc => acc.Email.ToLower() == email)) return true;
                    break;

                case DataFilterType.ByAccountName:
                    string id = account.AccountId;
                    if (!this.GetSelectedAccounts().Any(acc => acc.AccountId == id)) return true;
                    break;

                case DataFilterType.ByUserGroup:
                    int groupId = account.User.GroupId;
                    if (this.HasNoSelectedGroups) return true;
                    // Any -1 in the bag matches every group.
                    if (this.SelectedGroupIds.Any(aug => aug == -1)) return false;
                    return !this.SelectedGroupIds.Contains(groupId);
            }

            return false;
        }

        /// <summary>
        /// With shouldUpdate the limits are re-evaluated and the cached flag is updated; otherwise
        /// only the cached flag is read, so an account never evaluated returns false.
        /// </summary>
        public bool CheckAccount(Account account, bool shouldUpdate = false)
        {
            if (account == null) return false;

            if (shouldUpdate)
            {
                bool isManRequired = this.ViolatesLimits(account);
                if (isManRequired)
                {
                    this.flaggedAccountIds.Add(account.AccountId);
                    return isManRequired;
                }

                this.flaggedAccountIds.Remove(account.AccountId);
                return isManRequired;
            }

            return this.flaggedAccountIds.Contains(account.AccountId);
        }

        /// <summary>
        /// Returns true on the first enabled limit that fails, e.g. a minimum of 1000 with a
        /// projected balance of 950 returns true before the other checks run.
        /// </summary>
        private bool ViolatesLimits(Account account)
        {
            var projectedBalance = (double)Utils.abht((AccountMetric)2, account, account.assetBalanceDefault, null);
            var maintMargin = (double)Utils.abht((AccountMetric)4, account, account.assetBalanceDefault, null);
            var masterAbbook = (OrderExecutionScheme)Utils.abht((AccountMetric)51, account, account.assetBalanceDefault, null);

            if (this.minProjBalance.aaik && projectedBalance < (double)this.minProjBalance.aail)
            {
                return true;
            }

            if (this.maxProjBalance.aaik && projectedBalance > (double)this.maxProjBalance.aail)
            {
                return true;
            }

            if (this.maintMarginAbove.aaik && maintMargin < (double)this.maintMarginAbove.aail)
            {
                return true;
            }

            if (this.abBook != (OrderExecutionScheme)(-1) && masterAbbook != this.abBook)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creating a new semaphore makes the lock available again even if the previous one was
        /// still held.
        /// </summary>
        public static void ResetState()
        {
            lastRefreshTime = DateTime.MinValue;
            pendingGroups = 0;
            pendingNodes = 0;
            refreshLock = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Ids from the group query decrement pendingNodes and ids from the node query decrement
        /// pendingGroups; an id in both lists is counted only once, against the group list.
        /// </summary>
        public static void HandleAccountRemoved(string id)
        {
            if (!IsEnabled) return;

            if (groupQueryIds.Contains(id))
            {
                ReleaseNode();
                return;
            }

            if (nodeQueryIds.Contains(id))
            {
                ReleaseGroup();
            }
        }

        internal static void ReleaseNode()
        {
            pendingNodes--;
            TryFinishRefresh();
        }

        internal static void ReleaseGroup()
        {
            pendingGroups--;
            TryFinishRefresh();
        }

        /// <summary>
        /// Does nothing until both counters are zero; at zero it ends the refresh window, forgets
        /// the query ids, notifies listeners and releases the lock.
        /// </summary>
        internal static void TryFinishRefresh()
        {
            if (!AreCountersZero)
            {
                return;
            }

            lastRefreshTime = DateTime.MinValue;
            groupQueryIds.Clear();
            nodeQueryIds.Clear();

            CacheCleared?.Invoke();

            refreshLock.Release();
        }

        /// <summary>
        /// During a refresh only items opened after the refresh started pass; when disabled or
        /// idle, every time passes.
        /// </summary>
        internal bool IsOpenTimeAfterRefresh(DateTime openTime)
        {
            if (!IsEnabled) return true;
            if (lastRefreshTime == DateTime.MinValue) return true;

            return openTime > lastRefreshTime;
        }

        /// <summary>
        /// Builds four editor properties with consecutive sort indices 74 to 77; the
        /// execution-scheme property offers the choices -1 (no condition), 0 and 1.
        /// </summary>
        internal ArrayList FilterProperties
        {
            get
            {
                var x = new ArrayList();
                var i = 74;
                var p = new OrderProperty("DataFilter.MinProjBalance", this.minProjBalance, 186, "property.PredefinedFilters");
                p.aynp = NoLowerLimit;
                p.aynq = NoUpperLimit;
                p.aaes = i++;
                x.Add(p);
                p = new OrderProperty("DataFilter.MaxProjBalance", this.maxProjBalance, 186, "property.PredefinedFilters");
                p.aynp = NoLowerLimit;
                p.aynq = NoUpperLimit;
                p.aaes = i++;
                x.Add(p);
                p = new OrderProperty("DataFilter.MaintMarginAbove", this.maintMarginAbove, 186, "property.PredefinedFilters");
                p.aynp = NoLowerLimit;
                p.aynq = NoUpperLimit;
                p.aaes = i++;
                x.Add(p);
                p = new OrderProperty("panel.accounts.ABBook", (int)this.abBook, 185, "property.PredefinedFilters");
                p.aaex = 0;
                p.aaes = i;
                p.aado = new object[] { CreateAbBookItem((OrderExecutionScheme)(-1)), CreateAbBookItem((OrderExecutionScheme)0), CreateAbBookItem((OrderExecutionScheme)1) };
                x.Add(p);
                return x;
            }
        }
        /// <summary>
        /// Properties that are missing, or whose value is not a BalanceLimit, leave the current
        /// limit as it is; each changed value raises its own NotifyChanged.
        /// </summary>
        internal void ApplyFilterProperties(ArrayList properties)
        {
            OrderProperty p = OrderProperty.aahe(properties, "DataFilter.MinProjBalance");

            BalanceLimit blah = p?.ayng as BalanceLimit;
            if (blah != null)
            {
                SetMinProjBalance(blah);
            }

            p = OrderProperty.aahe(properties, "DataFilter.MaxProjBalance");
            BalanceLimit bloo = p?.ayng as BalanceLimit;
            if (bloo != null)
            {
                SetMaxProjBalance(bloo);
            }

            p = OrderProperty.aahe(properties, "DataFilter.MaintMarginAbove");
            BalanceLimit bloop = p?.ayng as BalanceLimit;
            if (bloop != null)
            {
                SetMaintMarginAbove(bloop);
            }

            p = OrderProperty.aahe(properties, "panel.accounts.ABBook");
            if (p != null)
            {
                SetAbBook((OrderExecutionScheme)p.ayng);
            }
        }
        internal static Utils.ComboItem CreateAbBookItem(OrderExecutionScheme orderExecutionSchemeValue)
        {
            return new Utils.ComboItem(Localizer.aaqt(EnumLocalizer.ufo<OrderExecutionScheme>(orderExecutionSchemeValue)), (int)orderExecutionSchemeValue);
        }

        /// <summary>
        /// When filtering is disabled or no provider is registered every account is hidden; with no
        /// selected accounts none are hidden.
        /// </summary>
        internal static bool ShouldHideAccount(Account account)
        {
            if (!IsEnabled) return true;

            AccountFilterProvider provider = global::hv.AppContext.axjs.ugo.axor;

            if (provider == null) return true;

            if (provider.SelectedAccounts.Count == 0) return false;

            return provider.IsAccountSelected(account);
        }

        /// <summary>
        /// The provider is stored only when the feature flag axko is set and filtering is enabled;
        /// otherwise it is cleared, which makes RefreshAsync return early and ShouldHideAccount
        /// hide every account.
        /// </summary>
        internal static void RegisterProvider(AccountFilterProvider provider)
        {
            MultiDataCache multiDataCache = global::hv.AppContext.axjs.ugo;

            if (global::hv.FeatureFlags.axko && IsEnabled)
            {
                multiDataCache.axor = provider;
            }
            else
            {
                multiDataCache.axor = null;
            }
        }
    }
}
