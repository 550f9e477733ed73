using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using App.Alerts;

namespace App.Portfolio {
    public class ModelRecord {
        private int modelId;
        private ModelKind kind;
        private string name;
        private string description;
        private NotificationKind rebalanceSettings;
        private readonly PortfolioGroups.GroupManager eventSource;
        private readonly PortfolioCache cache;
        private readonly ConcurrentDictionary<int, HashSet<string>> accountsByModel = new ConcurrentDictionary<int, HashSet<string>>
            { [-1] = new HashSet<string>() };
        private readonly ConcurrentDictionary<int, PortfolioSnapshot> items = new ConcurrentDictionary<int, PortfolioSnapshot>();
        private ModelRecord(PortfolioCache cache) {
            this.cache = cache;
            eventSource = new PortfolioGroups.GroupManager(this);
        }

        public int ModelId {
            get { return modelId; }
            set { modelId = value; }
        }

        public ModelKind Kind {
            get { return kind; }
            set { kind = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Description {
            get { return description; }
            set { description = value; }
        }

        public NotificationKind RebalanceSettings {
            get { return rebalanceSettings; }
            set { rebalanceSettings = value; }
        }

        public PortfolioGroups.GroupManager EventSource {
            get { return eventSource; }
        }

        public HashSet<string> AccountIds {
            get {
                if (accountsByModel.TryGetValue(-1, out var value)) {
                    return value;
                }

                return new HashSet<string>();
            }
        }

        public List<PortfolioSnapshot> Items {
            get { return new List<PortfolioSnapshot>(items.Values); }
        }

        public void RefreshCache() {
            cache?.RequestAccountGroups();
        }

        public static ModelRecord Create(PortfolioSystemMessage message, PortfolioCache cache) {
            ModelRecord requisitesCache = new ModelRecord(cache);
            requisitesCache.ApplyUpdate(message);
            return requisitesCache;
        }

        public void ApplyUpdate(PortfolioSystemMessage message) {
            ModelId = message.SystemCode;
            Kind = message.Level;
            Name = message.Text;
            Description = message.Details;
            RebalanceSettings = message.Kind;
        }

        public void ApplyAccountChange(PortfolioInvestorMessage message) {
            int modelId = message.Status;
            if (!accountsByModel.TryGetValue(modelId, out var value)) {
                accountsByModel[modelId] = value = new HashSet<string>();
            }

            if (message.Investor == AccountStatus.Exclude && !value.Contains(message.Name)) {
                AccountIds.Remove(message.Name);
                value.Add(message.Name);
            } else if (message.Investor == AccountStatus.Include && value.Contains(message.Name)) {
                value.Remove(message.Name);
                AccountIds.Add(message.Name);
            }
        }

        public PortfolioSnapshot GetOrAddItem(PortfolioModelMessage message) {
            if (!items.TryGetValue(message.PortfolioId, out var value)) {
                value = new PortfolioSnapshot();
                items[message.PortfolioId] = value;
            }

            value.ApplyMessage(message);
            return value;
        }

        public bool TryRemoveItem(CancelPortfolioModelMessage message, out PortfolioSnapshot model) {
            return items.TryRemove(message.Revision, out model);
        }

        public PortfolioSnapshot FindItem(int modelId) {
            items.TryGetValue(modelId, out var value);
            return value;
        }

        public bool ContainsAccount(int modelId, string accountId) {
            if (!accountsByModel.TryGetValue(modelId, out var value)) {
                return false;
            }

            return value.Contains(accountId);
        }

        public HashSet<string> GetAccounts(int modelId) {
            if (!accountsByModel.TryGetValue(modelId, out var value)) {
                return new HashSet<string>();
            }

            return value;
        }
    }
}
