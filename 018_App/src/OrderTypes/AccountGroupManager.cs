/*
 * Keeps the application's account groups in a list and adds, renames and removes groups and their
 * accounts, raising a manager event after single-item changes. FindGroup, GroupExists,
 * GetGroupAccounts and GetAccountRatio strip surrounding brackets, so the "[Name]" form from
 * AccountGroup.ToString also matches, and the first group with a matching name wins. SaveSettings
 * and LoadSettings turn the whole list into one delimited string and back. Loading first clears
 * every group, firing GroupRemoved for each, and then recreates the groups with GroupCreated and
 * AccountAdded events. RefreshGroupBalances passes each member account's data from the current
 * user's accounts to LoadAccountFees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using TradeHistory;
using OrderTypes;

namespace OrderTypes
{
    public partial class AccountGroupManager
    {
        /// <summary>
        /// Only GetAvailableGroups uses this field, for its FUNCTION_MAM check; other methods reach
        /// the trade manager through TradeApplication.Instance.
        /// </summary>
        readonly TradingDataManager dataManager;
        /// <summary>
        /// Group names are not forced to be unique: AddGroup and RenameGroup accept any name, and
        /// name lookups return the first match.
        /// </summary>
        readonly List<AccountGroup> groups;

        AccountGroupHandler groupCreated;
        AccountHandler accountAdded;
        RenameEventHandler groupRenamed;

        AccountGroupHandler groupRemoved;
        AccountHandler accountRemoved;

        public AccountGroupManager(TradingDataManager multiDataCache)
        {
            dataManager = multiDataCache;
            groups = new List<AccountGroup>();
        }

        /// <summary>
        /// GroupRemoved fires for every group while the list is still intact; the list is cleared
        /// only afterwards.
        /// </summary>
        public void RemoveAllGroups()
        {
            if (groupRemoved != null)
            {
                for (int i = 0; i < groups.Count; i++)
                    groupRemoved(groups[i]);
            }
            groups.Clear();
        }

        /// <summary>
        /// Uses the same compare-and-swap subscription loop as the other events: a failed swap
        /// means another thread changed the field, so the combination is retried from its latest
        /// value.
        /// </summary>
        public event AccountGroupHandler GroupCreated
        {
            add
            {
                AccountGroupHandler current = groupCreated;
                AccountGroupHandler previous;

                do
                {
                    previous = current;
                    AccountGroupHandler combined = (AccountGroupHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref groupCreated, combined, previous);
                } while (current != previous);
            }

            remove
            {
                AccountGroupHandler current = groupCreated;
                AccountGroupHandler previous;

                do
                {
                    previous = current;
                    AccountGroupHandler combined = (AccountGroupHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref groupCreated, combined, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Picks the first free name among "&lt;translated label&gt; 0", "&lt;label&gt; 1" and so
        /// on, then adds the group through AddGroup.
        /// </summary>
        public AccountGroup CreateGroup(AllocationType allocationType)
        {
            int i = 0;
            string name = Localization2.Translate("accountGroupManager.AccountGroup") + " " + i;
            while (GroupExists(name))
            {
                i++;
                name = Localization2.Translate("accountGroupManager.AccountGroup") + " " + i;
            }

            return AddGroup(name, allocationType);
        }

        /// <summary>
        /// Adds the group without checking its name, then raises GroupCreated with it.
        /// </summary>
        public AccountGroup AddGroup(string name, AllocationType allocationType)
        {
            AccountGroup newgrp = new AccountGroup();
            newgrp.Name = name;
            newgrp.Allocation = allocationType;
            groups.Add(newgrp);
            if (groupCreated != null)
                groupCreated.Invoke(newgrp);
            return newgrp;
        }

        public event AccountHandler AccountAdded
        {
            add
            {
                AccountHandler current = accountAdded;
                AccountHandler previous;

                do
                {
                    previous = current;
                    AccountHandler combined = (AccountHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref accountAdded, combined, previous);
                } while (current != previous);
            }

            remove
            {
                AccountHandler current = accountAdded;
                AccountHandler previous;

                do
                {
                    previous = current;
                    AccountHandler combined = (AccountHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref accountAdded, combined, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// A null group or an account already present is ignored. group.AddAccount raises the
        /// group's Recalculated before AccountAdded fires here, and exceptions are logged rather
        /// than rethrown.
        /// </summary>
        public void AddAccount(AccountGroup group, string account)
        {
            try
            {
                if (group == null) return;
                if (group.FindAccount(account) != null) return;
                group.AddAccount(account);
                if (accountAdded != null)
                    accountAdded(group, account);
            }
            catch (Exception aa)
            {
                Utils.LogException(aa);
            }
        }

        /// <summary>
        /// Adds accounts to group, accounts locked by somebody are skipped
        /// </summary>
        /// <param name="group">group</param>
        /// <param name="manyAccounts">account</param>
        public void AddAccounts(AccountGroup group, string[] manyAccounts)
        {
            // Each login is resolved in the trade manager's account store, and unknown logins are
            // skipped along with locked ones. Accounts are added with fireEvent=false, and one
            // Recalculated follows the loop even if nothing was added; AccountAdded is not raised.
            try
            {
                if (group == null) return;
                for (int i = 0; i < manyAccounts.Length; i++)
                {
                    if (group.FindAccount(manyAccounts[i]) == null)
                    {
                        var ac = TradeApplication.Instance.TradeManager.AccountsStore.FindAccount(manyAccounts[i]);
                        if (ac != null && ac.LockedBySomebody)
                            ac = null;
                        if (ac != null)
                            group.AddAccount(ac, false);
                    }
                }
                group.RaiseRecalculated();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public event RenameEventHandler GroupRenamed
        {
            add
            {
                RenameEventHandler leftEvent = groupRenamed;
                RenameEventHandler previousEvent;

                do
                {
                    previousEvent = leftEvent;
                    RenameEventHandler resultEvent = (RenameEventHandler)Delegate.Combine(previousEvent, value);
                    leftEvent = System.Threading.Interlocked.CompareExchange(ref groupRenamed, resultEvent, previousEvent);
                } while (leftEvent != previousEvent);
            }

            remove
            {
                RenameEventHandler leftEvent = groupRenamed;
                RenameEventHandler previousEvent;

                do
                {
                    previousEvent = leftEvent;
                    RenameEventHandler resultEvent = (RenameEventHandler)Delegate.Remove(previousEvent, value);
                    leftEvent = System.Threading.Interlocked.CompareExchange(ref groupRenamed, resultEvent, previousEvent);
                } while (leftEvent != previousEvent);
            }
        }

        /// <summary>
        /// Renames only the first group whose name is exactly oldName, with no bracket trimming,
        /// and raises GroupRenamed with both names. An unknown name does nothing.
        /// </summary>
        public void RenameGroup(string oldName, string newName)
        {
            for (int i = 0; i < groups.Count; i++)
                if (groups[i].Name == oldName)
                {
                    groups[i].Name = newName;
                    if (groupRenamed != null)
                        groupRenamed(oldName, newName);
                    return;
                }
        }

        /// <summary>
        /// Gets the current user's accounts as a map keyed by login and, when a user is logged in,
        /// their pin bindings together with the flag returned in dg. Each member setting then
        /// receives its own account, or null when its login is not in the map.
        /// </summary>
        public void RefreshGroupBalances()
        {
            try
            {
                var ad = TradeApplication.Instance.TradeManager.GetAccountsOfCurrentUser();
                bool dg = false;
                var mcItems = TradeApplication.Instance.TradeManager.DCache.LoginInfo.CurrentUser == null ? null : TradeApplication.Instance.TradeManager.DCache.GetUserPinBindings(TradeApplication.Instance.TradeManager.DCache.LoginInfo.CurrentUser.Id, out dg);

                for (int i = 0; i < groups.Count; i++)
                    for (int j = 0; j < groups[i].Accounts.Count; j++)
                        groups[i].Accounts[j].LoadAccountFees(ad.ContainsKey(groups[i].Accounts[j].AccountLogin) ? ad[groups[i].Accounts[j].AccountLogin] : null, mcItems, dg);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Null or empty text is reported as not existing.
        /// </summary>
        public bool GroupExists(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            text = text.TrimStart('[').TrimEnd(']');
            for (int i = 0; i < groups.Count; i++)
                if (groups[i].Name == text)
                    return true;
            return false;
        }

        public event AccountGroupHandler GroupRemoved
        {
            add
            {
                AccountGroupHandler current = groupRemoved;
                AccountGroupHandler previous;

                do
                {
                    previous = current;
                    AccountGroupHandler combined = (AccountGroupHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref groupRemoved, combined, previous);
                } while (current != previous);
            }

            remove
            {
                AccountGroupHandler current = groupRemoved;
                AccountGroupHandler previous;

                do
                {
                    previous = current;
                    AccountGroupHandler combined = (AccountGroupHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref groupRemoved, combined, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Matches the exact name without bracket trimming, removes the group before raising
        /// GroupRemoved, and stops at the first match.
        /// </summary>
        public void RemoveGroup(string name)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i].Name == name)
                {
                    AccountGroup ag = groups[i];
                    groups.RemoveAt(i);
                    if (groupRemoved != null)
                        groupRemoved(ag);
                    return;
                }
            }
        }

        public event AccountHandler AccountRemoved
        {
            add
            {
                AccountHandler current = accountRemoved;
                AccountHandler previous;

                do
                {
                    previous = current;
                    AccountHandler combined = (AccountHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref accountRemoved, combined, previous);
                } while (current != previous);
            }

            remove
            {
                AccountHandler current = accountRemoved;
                AccountHandler previous;

                do
                {
                    previous = current;
                    AccountHandler combined = (AccountHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref accountRemoved, combined, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Works like AddAccount: a missing group or account does nothing, and the group's
        /// Recalculated fires before AccountRemoved.
        /// </summary>
        public void RemoveAccount(AccountGroup group, string account)
        {
            try
            {
                if (group == null) return;
                if (group.FindAccount(account) == null) return;
                group.RemoveAccount(account);
                if (accountRemoved != null)
                    accountRemoved(group, account);
            }
            catch (Exception aa)
            {
                Utils.LogException(aa);
            }
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the manager's list. It is
        /// empty unless FUNCTION_MAM is allowed.
        /// </summary>
        public List<AccountGroup> GetAvailableGroups()
        {
            List<AccountGroup> result = new List<AccountGroup>();

            if (dataManager.IsFunctionAllowed("FUNCTION_MAM", null))
                result.AddRange(groups);
            return result;
        }

        public string[] GetGroupNames()
        {
            string[] result = new string[groups.Count];
            for (int i = 0; i < groups.Count; i++)
                result[i] = groups[i].Name;
            return result;
        }

        /// <summary>
        /// Returns the logins of the first matching group, or an empty array when no group matches.
        /// </summary>
        public string[] GetGroupAccounts(string groupName)
        {
            groupName = groupName.TrimStart('[').TrimEnd(']');
            AccountGroup group = null;
            for (int i = 0; i < groups.Count; i++)
                if (groups[i].Name == groupName)
                {
                    group = groups[i];
                    break;
                }

            if (group == null)
                return new string[0];

            string[] result = new string[group.Accounts.Count];
            for (int i = 0; i < group.Accounts.Count; i++)
                result[i] = group.Accounts[i].AccountLogin;
            return result;
        }

        /// <summary>
        /// Falls back to a ratio of 1 when the group or the account is missing.
        /// </summary>
        public double GetAccountRatio(string groupName, string account)
        {
            groupName = groupName.TrimStart('[').TrimEnd(']');
            AccountGroup group = null;
            for (int i = 0; i < groups.Count; i++)
                if (groups[i].Name == groupName)
                {
                    group = groups[i];
                    break;
                }

            if (group == null) return 1;

            MamAccountSettings affigentAccount = group.FindAccount(account);
            if (affigentAccount != null) return affigentAccount.Ratio;

            return 1;
        }

        public AccountGroup FindGroup(string groupName)
        {
            groupName = groupName.TrimStart('[').TrimEnd(']');
            for (int i = 0; i < groups.Count; i++)
                if (groups[i].Name == groupName)
                    return groups[i];

            return null;
        }

        /// <summary>
        /// The format per group is Name#AllocationInt=, then Login#Ratio#IsActive+ for each
        /// account, ending with ';'; for example, "G1#1=a1#50#True+a2#50#False+;". Only these
        /// fields are saved; instrument, quantity and totals are not.
        /// </summary>
        public string SaveSettings()
        {
            string result = "";

            for (int i = 0; i < groups.Count; i++)
            {
                AccountGroup group = groups[i];
                result += group.Name + "#" + ((int)group.Allocation).ToString() + "=";
                for (int j = 0; j < group.Accounts.Count; j++)
                {
                    result += group.Accounts[j].AccountLogin + "#" + group.Accounts[j].Ratio.ToString() + "#" + group.Accounts[j].IsActive.ToString() + "+";
                }

                result += ";";
            }
            return result;
        }

        /// <summary>
        /// The list is cleared first, so an empty string leaves no groups. Groups parsed before an
        /// exception stay, the rest are dropped, and the error is logged.
        /// </summary>
        public void LoadSettings(string code)
        {
            RemoveAllGroups();

            if (string.IsNullOrEmpty(code)) return;
            try
            {
                string[] partsInteger;
                foreach (string channelCode in code.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] channelParts = channelCode.Split('=');
                    partsInteger = channelParts[0].Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    AccountGroup newGroup = new AccountGroup();
                    newGroup.Name = partsInteger[0];
                    newGroup.Allocation = (AllocationType)int.Parse(partsInteger[1]);

                    // Accounts go straight into the Accounts list, bypassing AddAccount, so
                    // duplicates are not filtered and no Recalculated fires.
                    foreach (string accountComponent in channelParts[1].Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        partsInteger = accountComponent.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                        MamAccountSettings klc = new MamAccountSettings(partsInteger[0]);
                        // When TryParse fails, Ratio is not assigned, so the setting keeps its own
                        // default.
                        double value = 1;
                        if (double.TryParse(partsInteger[1], out value))
                            klc.Ratio = value;
                        // Any text containing "true", in any case, counts as active.
                        klc.IsActive = partsInteger[2].ToLower().Contains("true");
                        newGroup.Accounts.Add(klc);
                    }
                    groups.Add(newGroup);
                    // Each loaded group's events fire only after it is in the list: GroupCreated
                    // first, then AccountAdded for each account.
                    if (groupCreated != null)
                        groupCreated(newGroup);
                    if (accountAdded != null)
                        for (int j = 0; j < newGroup.Accounts.Count; j++)
                            accountAdded(newGroup, newGroup.Accounts[j].ToString());
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "AccounsgroupManger::SetSettings");
            }
        }
    }
}
