using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Charting;
using com.TalnoNor.Trading.cache;
using PanelMode = Positions.PanelMode;
using TerminalMode = Trading.Orders.TerminalMode;

namespace Instruments2
{
    /// <summary>
    /// The terminal-wide account filter as an object: while the filter is on (DefaultSelectionMode is
    /// not None), it tells which accounts the panels show - by the traders' e-mail, by their login, or
    /// by user group - from the search text or the groups the asset balances panel sets on it. The
    /// panel that owns it makes it the current one; the orders, positions and order-book panels ask
    /// the current one (through the session's gate) whether an account's rows are hidden.
    /// StateChanged is raised when the filter's criteria change, StateUpdated when a refresh finds a
    /// different set of accounts; the panels reload on both.
    /// The predefined filters (balance and margin limits) of the server's filter provider are not
    /// part of this build (their settings types are declared nowhere): none is set, so none hides an
    /// account and the filter has no properties of its own to show.
    /// </summary>
    public partial class ActionGate
    {
        private static ActionGate current;

        /// <summary>The filter's criteria changed (its mode, search text or groups).</summary>
        public static event Action StateChanged;

        /// <summary>A refresh of the filter found a different set of accounts.</summary>
        public static event Action StateUpdated;

        private readonly UserSession session;
        private PanelMode mode;
        private string searchText = string.Empty;
        private ConcurrentBag<long> groupIds = new ConcurrentBag<long>();
        private List<string> lastAccountIds = new List<string>();
        private Action<bool> activeFiltersChanged;

        public ActionGate(UserSession session)
        {
            this.session = session;
            mode = GetDefaultMode();
        }

        /// <summary>The filter the panels ask (the one the asset balances panel made last); null while none.</summary>
        public static ActionGate Current => current;

        public static void SetCurrent(ActionGate gate)
        {
            current = gate;
        }

        /// <summary>
        /// The session's gate (UserSession.GetActionGate gives the session's account linking): the
        /// current filter; null while none is made, and then nothing is hidden.
        /// </summary>
        public static implicit operator ActionGate(AccountLinking linking)
        {
            return linking == null ? null : current;
        }

        /// <summary>The mode the terminal's filter starts in: login per trader, group by user group, else none.</summary>
        public static PanelMode GetDefaultMode()
        {
            switch (DefaultSelectionMode)
            {
                case TerminalMode.PerTrader: return PanelMode.UserLogin;
                case TerminalMode.ByUserGroup: return PanelMode.UserGroup;
                default: return PanelMode.AccountName;
            }
        }

        /// <summary>
        /// How the filter type is chosen: per trader the user picks login or e-mail (Manual); by user
        /// group the groups (Group); with no terminal filter every account (All).
        /// </summary>
        public static FilterMode GetFilterMode()
        {
            switch (DefaultSelectionMode)
            {
                case TerminalMode.PerTrader: return FilterMode.Manual;
                case TerminalMode.ByUserGroup: return FilterMode.Group;
                default: return FilterMode.All;
            }
        }

        public PanelMode GetMode()
        {
            return mode;
        }

        public void SetMode(PanelMode value)
        {
            if (mode == value)
                return;
            mode = value;
            StateChanged?.Invoke();
        }

        public void SetSearchText(string text)
        {
            searchText = text ?? string.Empty;
        }

        /// <summary>A text mode (e-mail or login) has no search text yet.</summary>
        public bool IsSearchIncomplete()
        {
            return (mode == PanelMode.UserEmail || mode == PanelMode.UserLogin) && string.IsNullOrWhiteSpace(searchText);
        }

        /// <summary>The user groups shown in group mode; -1 stands for all groups.</summary>
        public void SetGroupIds(ConcurrentBag<long> ids)
        {
            groupIds = ids ?? new ConcurrentBag<long>();
            StateChanged?.Invoke();
        }

        public void AddActiveFiltersChangedHandler(Action<bool> handler)
        {
            activeFiltersChanged += handler;
        }

        /// <summary>Back to the terminal's default mode, no search text, no groups.</summary>
        public void Reset()
        {
            mode = GetDefaultMode();
            searchText = string.Empty;
            groupIds = new ConcurrentBag<long>();
            activeFiltersChanged?.Invoke(false);
            StateChanged?.Invoke();
        }

        /// <summary>The session's accounts the filter shows.</summary>
        public List<Account> GetAccounts()
        {
            List<Account> accounts = session?.GetAccountCache()?.GetAccounts() ?? new List<Account>();
            return accounts.Where(a => !IsHiddenByMode(a, true)).ToList();
        }

        /// <summary>Works out the accounts shown again; StateUpdated when they differ from the last time.</summary>
        public Task RefreshAsync()
        {
            List<string> ids = GetAccounts().Select(a => a.AccountId).OrderBy(id => id, StringComparer.Ordinal).ToList();
            bool changed = !ids.SequenceEqual(lastAccountIds);
            lastAccountIds = ids;
            if (changed)
                StateUpdated?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The account is filtered out: the filter is on and the account does not match its mode (an
        /// e-mail equal to the search text, a login or account id containing it, a selected group).
        /// A text mode with no text, or group mode with no group, shows no account. The second
        /// argument (leave out the linked accounts) is taken and not read: this filter holds no
        /// linked accounts of its own.
        /// </summary>
        public bool IsHiddenByMode(Account account, bool ignoreLinkedAccounts)
        {
            if (!IsEnabled())
                return false;
            if (account == null)
                return true;
            switch (mode)
            {
                case PanelMode.UserEmail:
                    if (string.IsNullOrWhiteSpace(searchText))
                        return true;
                    return !string.Equals(account.Email, searchText.Trim(), StringComparison.OrdinalIgnoreCase);
                case PanelMode.UserLogin:
                    if (string.IsNullOrWhiteSpace(searchText))
                        return true;
                    string text = searchText.Trim();
                    return !(Contains(account.User?.Login, text) || Contains(account.AccountId, text));
                case PanelMode.UserGroup:
                    if (groupIds.IsEmpty)
                        return true;
                    if (groupIds.Any(id => id == -1))
                        return false;
                    return account.User == null || !groupIds.Contains(account.User.GroupId);
                default:
                    return false;
            }
        }

        /// <summary>No predefined filter is set in this build (see the class summary).</summary>
        public bool IsHiddenByPredefinedFilter(Account account, bool shouldUpdate)
        {
            return false;
        }

        /// <summary>The filter's own settings for the panel's properties: none in this build.</summary>
        public ArrayList GetProperties()
        {
            return new ArrayList();
        }

        private static bool Contains(string value, string text)
        {
            return value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
