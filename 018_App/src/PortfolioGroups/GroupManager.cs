/*
 * Keeps the AccountGroups of one ModelRecord in a concurrent dictionary keyed by group Id, and
 * turns group changes into parentModel.RefreshCache calls. Serialize writes the visible groups as
 * UTF-8 JSON. Load merges stored groups into the live ones and raises Changed. Most queries go
 * through GetGroups, which keeps groups with no system or the data cache's current system and
 * sorts them by name.
 */
using System.Collections.Concurrent;
using System.Linq;
using System;
using com.TalnoNor.Trading.cache;
using Newtonsoft.Json;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using System.Collections.Generic;
using System.Text;
using com.TalnoNor.Trading.util;
using App.Portfolio;
using TradeHistory;

namespace PortfolioGroups
{
    public class GroupManager
    {

        public event Action Changed;

        private readonly ModelRecord parentModel;
        private readonly ConcurrentDictionary<long, AccountGroup> groups = new ConcurrentDictionary<long, AccountGroup>();

        public GroupManager(ModelRecord parentSystem)
        {
            parentModel = parentSystem;
        }

        private AccountGroup AddGroup(string name)
        {
            AccountGroup pmGroup = AccountGroup.Create(name, this);
            groups.TryAdd(pmGroup.Id, pmGroup);
            NotifySystem();
            return pmGroup;
        }

        public void NotifySystem()
        {
            parentModel?.RefreshCache();
        }

        /// <summary>
        /// Works from the visible groups only. Names "GROUP #1", "GROUP #3" and "GROUP #x" parse to
        /// 1, 3 and 0, so the new group is "GROUP #4". With no such names, DefaultIfEmpty yields 0
        /// and the result is "GROUP #1".
        /// </summary>
        public AccountGroup AddNumberedGroup()
        {
            string GROUP = "GROUP #";
            int next = GetGroups().Where(x => x.Name.StartsWith(GROUP)).Select(x =>
              {
                  int.TryParse(x.Name.Remove(0, GROUP.Length), out int n);
                  return n;
              }).DefaultIfEmpty(0).Max();
            next++;
            return AddGroup($"{GROUP}{next}");
        }

        public void RemoveGroup(AccountGroup group)
        {
            if (group == null) return;
            // The notification is sent only if the group was really present.
            if (groups.TryRemove(group.Id, out _))
                NotifySystem();
        }

        public byte[] Serialize()
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this.GetGroups()));
        }

        /// <summary>
        /// An empty payload skips the merge but still raises Changed. Any exception, including one
        /// from the Deserialize fallback, is logged, and Changed is not raised.
        /// </summary>
        public void Load(byte[] bytes)
        {
            try
            {
                var strValue = Encoding.UTF8.GetString(bytes);
                if (!string.IsNullOrEmpty(strValue))
                {
                    var loadedGroups = AccountGroup.Deserialize(strValue);
                    // Groups whose ids are absent from the loaded data are removed, so the stored
                    // set replaces the live one.
                    foreach (var rId in groups.Keys.Except(loadedGroups.Select(x => x.Id)).ToList())
                    {
                        groups.TryRemove(rId, out _);
                    }
                    foreach (AccountGroup loadedGroup in loadedGroups)
                    {
                        loadedGroup.Manager = this;
                        // Existing instances are kept and updated through UpdateFrom, so
                        // references held elsewhere stay valid. Manager is set first so new groups
                        // can notify.
                        groups.AddOrUpdate(loadedGroup.Id, loadedGroup, (k, g) => { g.UpdateFrom(loadedGroup); return g; });
                    }
                }
                Changed?.Invoke();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }
        /// <summary>
        /// Compares Account references across all stored groups, not just visible ones, and returns
        /// the first match or null.
        /// </summary>
        public AccountGroup FindGroup(Account acc)
        {
            return groups.Values.FirstOrDefault(x => x.GetAccounts().Any(y => y == acc));
        }
        public List<AccountGroup> GetGroups()
        {
            // With no current group in the data cache, every query built on this method sees no
            // groups at all.
            ModelRecord sys = TradeApplication.Instance.TradeManager.DCache?.DepthCache.CurrentGroup;
            if (sys == null)
                return new List<AccountGroup>();
            List<AccountGroup> allGroups = groups.Values.ToList();
            List<AccountGroup> result = new List<AccountGroup>();
            foreach (AccountGroup group in allGroups)
            {
                if (group.SystemId == -1 || group.SystemId == sys.ModelId)
                {
                    sys.FindItem(group.ModelId);
                    result.Add(group);
                }
            }
            // Sorting uses culture-sensitive string.CompareTo on Name.
            result.Sort((x, y) => x.Name.CompareTo(y.Name));
            return result;
        }
        public List<Account> GetAllAccounts()
        {
            return GetGroups().SelectMany(x => x.GetSystemAccounts()).Select(y => y.Account).ToList();
        }
        public List<Account> GetActiveAccounts()
        {
            // An account counts only when both its group's IsActive and its own Active flag are
            // set.
            return GetGroups().Where(a => a.IsActive).SelectMany(b => b.GetSystemAccounts()).Where(c => c.Active).Select(d => d.Account).ToList();
        }

        /// <summary>
        /// Returns the ModelId of the first visible group, in name order, that holds the id; it
        /// returns -1 when no group does.
        /// </summary>
        public int GetModelIdForAccount(string accountId)
        {
            foreach (AccountGroup group in GetGroups())
            {
                if (group.ContainsAccount(accountId))
                    return group.ModelId;
            }
            return -1;
        }

        public List<Account> GetAccountsForModel(int modelId)
        {
            // Goes through GetSystemAccounts, so accounts not assigned to the model in the current
            // system are pruned as a side effect.
            return GetGroups().Where(g => g.ModelId == modelId).SelectMany(b => b.GetSystemAccounts()).Select(d => d.Account).ToList();
        }
    }
}
