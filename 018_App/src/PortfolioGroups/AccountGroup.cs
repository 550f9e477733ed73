/*
 * Holds a named group of accounts keyed by account id, linked to a model and system id and
 * persisted as JSON. Adding or removing an account goes through CheckAssignment. For any model
 * other than -1, CheckAssignment checks the data cache's current group and may send an
 * AccountStatusMessage to the vendor, applying the change locally only when it succeeds.
 * RemoveAccount, SetModel and Rename report changes through NotifyChanged to the owning
 * GroupManager. CreateAccounts, RemoveAllAccounts and UpdateFrom do not. Deserialize reads this
 * class's own JSON shape and falls back to the GroupSnapshot shape.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using App.Portfolio;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using Connections;
using Dialogs;
using Newtonsoft.Json;
using TradeHistory;
using AccountStatus = App.Alerts.AccountStatus;
using AccountStatusMessage = Connections.AccountStatusMessage;

namespace PortfolioGroups
{
    public partial class AccountGroup
    {
        /// <summary>
        /// SetModel treats this value as "no model" and then resets SystemId to -1; -1 is also the
        /// default for every id here.
        /// </summary>
        public const int NoId = -1;

        [JsonProperty("id")]
        public long Id { get; private set; } = -1;
        [JsonProperty("active")]
        public bool IsActive { get; set; } = true;
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("modelid")]
        public int ModelId { get; private set; } = -1;
        [JsonProperty("systemid")]
        public int SystemId { get; private set; } = -1;

        /// <summary>
        /// Private, but still written and read as the JSON "accounts" object keyed by AccountId
        /// through the JsonProperty attribute.
        /// </summary>
        [JsonProperty("accounts")]
        private ConcurrentDictionary<string, PmAccount> Accounts { get; set; } = new ConcurrentDictionary<string, PmAccount>();

        [JsonIgnore]
        public GroupManager Manager { get; set; }

        private object lockObject = new object();

        /// <summary>
        /// Used by Deserialize, whose settings allow the non-public default constructor.
        /// </summary>
        private AccountGroup() { }

        public AccountGroup(GroupSnapshot gr)
        {
            this.Id = gr.Id;
            this.IsActive = gr.IsActive;
            this.Name = gr.Name;
            this.ModelId = gr.ModelId;
            this.SystemId = gr.SystemId;
            // TryAdd keeps the first entry when the snapshot lists the same account id twice.
            foreach (PmAccount account in gr.Accounts)
                this.Accounts.TryAdd(account.AccountId, account);
        }

        public static AccountGroup Create(string name, GroupManager parentManager)
        {
            // The id comes from the current UTC tick count, so it grows with creation time.
            return new AccountGroup
            {
                Id = DateTime.UtcNow.Ticks,
                Name = name,
                Manager = parentManager
            };
        }

        /// <summary>
        /// Returns only the accounts actually added. Ids unknown to the AccountsStore, already in
        /// the group or refused by CheckAssignment are skipped, and no change notification is sent.
        /// </summary>
        public List<PmAccount> CreateAccounts(List<string> accountIds, bool fromServer)
        {
            List<PmAccount> accs = new List<PmAccount>();
            foreach (string id in accountIds)
            {
                PmAccount acc = CreateAddAccountInternal(id, fromServer);
                if (acc != null) accs.Add(acc);
            }
            return accs;
        }

        /// <summary>
        /// Only accounts that pass the Exclude check are removed; the rest stay in the group.
        /// </summary>
        public void RemoveAllAccounts()
        {
            foreach (var pair in Accounts)
                RemoveAccountInternal(pair.Key);
        }

        public bool RemoveAccount(PmAccount pmAcc)
        {
            if (RemoveAccountInternal(pmAcc.AccountId))
            {
                NotifyChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removal needs the account to exist in the AccountsStore and the Exclude assignment to
        /// succeed. Otherwise the entry is kept and false is returned.
        /// </summary>
        private bool RemoveAccountInternal(string accId)
        {
            if (Accounts.ContainsKey(accId))
            {
                Account tryAccount = TradeApplication.Instance.TradeManager.AccountsStore.GetAccountById(accId);
                if (tryAccount != null && CheckAssignment(ModelId, tryAccount, AccountStatus.Exclude))
                {
                    PmAccount acc;
                    return Accounts.TryRemove(accId, out acc);
                }
            }
            return false;
        }

        /// <summary>
        /// Merges another copy of the same group (same Id) into this instance without assignment
        /// checks. Keys missing from gr are dropped, and existing PmAccount objects are updated in
        /// place rather than replaced.
        /// </summary>
        public void UpdateFrom(AccountGroup gr)
        {
            if (gr.Id != this.Id)
                return;
            this.ModelId = gr.ModelId;
            this.IsActive = gr.IsActive;
            this.Name = gr.Name;
            this.SystemId = gr.SystemId;
            // ToList copies the keys first so the dictionary is not changed while it is being
            // enumerated.
            foreach (string key in Accounts.Keys.Except(gr.Accounts.Keys).ToList())
            {
                PmAccount acc;
                Accounts.TryRemove(key, out acc);
            }
            foreach (var pair in gr.Accounts)
                Accounts.AddOrUpdate(pair.Key, pair.Value, (key, acc) => { acc.Update(pair.Value); return acc; });
        }

        private PmAccount CreateAddAccountInternal(string accountId, bool fromServer)
        {
            Account account = TradeApplication.Instance.TradeManager.AccountsStore.GetAccountById(accountId);
            if (account == null)
                return null;
            if (Accounts.ContainsKey(accountId))
                return null;
            // Accounts coming from the server skip CheckAssignment and are added directly.
            if (fromServer || CheckAssignment(this.ModelId, account, AccountStatus.Include))
            {
                PmAccount pmAcc = PmAccount.Create(account);
                Accounts.TryAdd(pmAcc.AccountId, pmAcc);
                return pmAcc;
            }
            return null;
        }
        public bool ContainsAccount(string accountId)
        {
            return Accounts.ContainsKey(accountId);
        }

        public List<Account> GetAccounts()
        {
            // PmAccounts whose Account is null are left out.
            return Accounts.Select(x => x.Value.Account).Where(y => y != null).ToList();
        }

        public string GetModelName()
        {
            PortfolioSnapshot model = TradeApplication.Instance.TradeManager.DCache?.DepthCache.GetModel(this.ModelId);
            return model == null ? Localization2.Translate("AdditionalProperty.None") : model.Name;
        }

        public static List<PortfolioSnapshot> GetAllModels()
        {
            return TradeApplication.Instance.TradeManager.DCache?.DepthCache.CurrentModels ?? new List<PortfolioSnapshot>();
        }

        /// <summary>
        /// The steps must stay in this order. Every account is first excluded under the old model,
        /// then ModelId and SystemId change, then each account is re-included under the new model.
        /// An account that could not be excluded is still present, so the re-add returns null for
        /// it. An account refused by the new model is dropped.
        /// </summary>
        public void SetModel(int modelId)
        {
            if (modelId == this.ModelId) return;
            List<PmAccount> accList = Accounts.Values.ToList();
            foreach (PmAccount acc in accList)
                RemoveAccountInternal(acc.AccountId);
            this.ModelId = modelId;
            // Any real model ties the group to the data cache's current group id; this line reads
            // DCache and CurrentGroupId without null checks.
            this.SystemId = modelId == NoId ? -1 : TradeApplication.Instance.TradeManager.DCache.DepthCache.CurrentGroupId.Value;
            foreach (PmAccount acc in accList)
                CreateAddAccountInternal(acc.AccountId, false);
            NotifyChanged();
        }

        /// <summary>
        /// Model -1 always passes. No cache or no current group always fails. An unknown model
        /// passes for Exclude. The request also passes without contacting the vendor when the group
        /// already reflects it: for example, Include for model 5 and account "A1" returns true if
        /// sys.ContainsAccount(5, "A1").
        /// </summary>
        public static bool CheckAssignment(int modelId, Account account, AccountStatus accountStatus)
        {
            if (modelId == -1)
                return true;
            DataCache2 dc = TradeApplication.Instance.TradeManager.DCache;
            if (dc == null)
                return false;
            ModelRecord sys = dc.DepthCache.CurrentGroup;
            if (sys == null)
                return false;
            if (dc.DepthCache.GetModel(modelId) == null && accountStatus == AccountStatus.Exclude)
                return true;
            if (accountStatus == AccountStatus.Include && sys.ContainsAccount(modelId, account.AccountId))
                return true;
            if (accountStatus == AccountStatus.Exclude && !sys.ContainsAccount(modelId, account.AccountId))
                return true;
            // The result depends on IsLast and Description, which are read from this same object
            // after SendToVendor returns. On success the change is applied to the local
            // ModelRecord; on failure the Description is shown.
            var txFilterAllowedArgs = new AccountStatusMessage(sys.ModelId, modelId, account.AccountId, accountStatus);
            dc.SendToVendor(txFilterAllowedArgs);
            if (txFilterAllowedArgs.IsLast)
                sys.ApplyAccountChange(new PortfolioInvestorMessage()
                {
                    Status = modelId,
                    Name = account.AccountId,
                    InvestorId = sys.ModelId,
                    Investor = accountStatus
                });
            else
                MessageBoxes.ShowMessageThreadSafe(txFilterAllowedArgs.Description, null);
            return txFilterAllowedArgs.IsLast;
        }

        /// <summary>
        /// Returns the group's accounts that exist and are assigned to ModelId in the current
        /// system. It returns an empty list when there is no current group, or when this group is
        /// tied to a different system.
        /// </summary>
        public List<PmAccount> GetSystemAccounts()
        {
            ModelRecord sys = TradeApplication.Instance.TradeManager.DCache?.DepthCache.CurrentGroup;

            if (sys == null || (SystemId != -1 && sys.ModelId != SystemId))
                return new List<PmAccount>();

            List<PmAccount> accounts = new List<PmAccount>();
            List<PmAccount> toRemove = new List<PmAccount>();
            foreach (PmAccount pmAcc in Accounts.Values)
            {
                if (pmAcc.Account == null)
                    toRemove.Add(pmAcc);
                else if (!sys.ContainsAccount(this.ModelId, pmAcc.AccountId))
                    toRemove.Add(pmAcc);
                else
                    accounts.Add(pmAcc);
            }
            // Pruning happens after the loop so Accounts is not changed while being enumerated;
            // entries that fail the Exclude check stay in the group.
            foreach (PmAccount pmAcc in toRemove)
                RemoveAccountInternal(pmAcc.AccountId);
            return accounts;
        }

        public void Rename(string newName)
        {
            this.Name = newName;
            NotifyChanged();
        }

        public void NotifyChanged()
        {
            Manager?.NotifySystem();
        }

        /// <summary>
        /// Any failure reading the AccountGroup shape triggers a second parse as GroupSnapshot
        /// objects, whose "accounts" is a list. An exception from that second parse propagates to
        /// the caller. Manager is not set on the results.
        /// </summary>
        public static List<AccountGroup> Deserialize(string strGroups)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<AccountGroup>>(strGroups, new JsonSerializerSettings
                {
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
                });
            }
            catch
            {
                var groups = JsonConvert.DeserializeObject<List<GroupSnapshot>>(strGroups, new JsonSerializerSettings
                {
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
                });
                return groups.Select(x => new AccountGroup(x)).ToList();
            }
        }
    }
}
