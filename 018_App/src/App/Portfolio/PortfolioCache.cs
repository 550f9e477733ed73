/*
 * Holds the portfolio model records received from the trading server and answers questions about
 * the current user's portfolio. When a block transfer finishes, it asks the vendor for portfolio
 * data, but only if the user has the portfolio-manager right. HandleMessage then routes incoming
 * messages by code: system messages create, update or remove records, model messages add or remove
 * snapshots, and investor messages update accounts and raise reject or error events. The current
 * record is the one whose Name equals the selected account's user login. Most lookups go through
 * that record and return null or empty results when there is none.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using TradeHistory;
using OrderTypes;
using App.Alerts;
using App.Panels;
using Connections;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Portfolio
{
    public partial class PortfolioCache : INotificationSource
    {
        private const string AccountGroupsKey = "accountgroups";

        public event Action<PortfolioSnapshot> ModelUpdated;

        public event Action<PortfolioSnapshot> ModelSnapshot;

        public event Action<int, string> ErrorReceived;

        public event Action<int, string> RejectReceived;

        public event Action AccountsChanged;

        private readonly ConcurrentDictionary<int, ModelRecord> records = new ConcurrentDictionary<int, ModelRecord>();

        /// <summary>
        /// Copies the values into a new list, so a caller can search it while other threads change
        /// the dictionary.
        /// </summary>
        private List<ModelRecord> AllRecords => new List<ModelRecord>(records.Values);

        public MetricsCalculator Groups
        {
            get => groups;
            private set => groups = value;
        }

        private readonly DataCache2 dataCache;
        private MetricsCalculator groups;

        public PortfolioStatisticsCache Metrics
        {
            get => metrics;
            private set => metrics = value;
        }

        private PortfolioStatisticsCache metrics = new PortfolioStatisticsCache();

        public PortfolioCache(DataCache2 dc)
        {
            dataCache = dc;

            dataCache.BlockTransferFinished += OnBlockTransferFinished;

            Groups = new MetricsCalculator(dc);
        }

        private void RequestPortfolioData()
        {
            if (dataCache.Rules.isAllowedForUser("FUNCTION_PORTFOLIO_MANAGER", dataCache.LoginInfo.CurrentUser))
            {
                dataCache.SendToVendor(new EmptyMessage());
            }
        }

        public void HandleGroupUpdate(MetadataControlMessage message)
        {
            // The record is looked up by MetadataId cast to int before any other check, so a
            // message for an unknown record is dropped even when its name matches.
            if (!records.TryGetValue((int)message.MetadataId, out var portfolio))
            {
                return;
            }

            // Only the Common and User categories get through. RequestAccountGroups sends User, so
            // a reply to it passes this check.
            if ((message.MetadataCategory == MetadataClass.Common || message.MetadataCategory == MetadataClass.User) == false)
            {
                return;
            }

            if (message.MetadataName != AccountGroupsKey)
            {
                return;
            }

            portfolio.EventSource.Load(message.MetadataData);
        }

        public void RequestAccountGroups()
        {
            var pf = CurrentGroup;

            if (pf == null)
            {
                return;
            }

            MetadataControlMessage message = new MetadataControlMessage
            {
                MetadataKey = MetadataScope.PortfolioManagement,
                MetadataId = pf.ModelId,
                MetadataCategory = MetadataClass.User,
                MetadataName = AccountGroupsKey,
                MetadataData = pf.EventSource.Serialize()
            };

            // The envelope carries the selected account's id, or null when there is no session or
            // no selected account. The send runs on a thread-pool task that is not awaited, so
            // this method returns before the send finishes, and the caller never sees an exception
            // from it.
            var message2 = new OutputEnvelope(message);
            message2.AccountId = TradeApplication.Instance?.Session?.SelectedAccount?.AccountId;
            Task.Run(() => dataCache.SendToVendor(message2));
        }

        public void HandleMessage(com.TalnoNor.Trading.message.Message message)
        {
            // Each case casts to the message class for its code, so a message whose class does not
            // match its code throws InvalidCastException. Codes not listed here are ignored.
            switch (message.Code)
            {
                case 463:
                    HandleSystem((PortfolioSystemMessage)message);
                    break;

                case 467:
                    HandleModel((PortfolioModelMessage)message);
                    break;

                case 468:
                    HandleCancelModel((CancelPortfolioModelMessage)message);
                    break;

                case 464:
                    HandleInvestor((PortfolioInvestorMessage)message);
                    break;

                case 481:
                    Metrics.ApplyStatistics((PortfolioStatisticsMessage)message);
                    break;

                // Code 469 goes through the overload that rewrites a subscribe message as an
                // investor message.
                case 469:
                    HandleInvestor((PortfolioSubscribeMessage)message);
                    break;
            }
        }

        private void HandleCancelModel(CancelPortfolioModelMessage message)
        {
            // When the message has no ModelId, the current record's id is used instead. With no
            // current record either, the message is dropped.
            var modelId = message.ModelId ?? CurrentGroupId;

            if (!modelId.HasValue)
            {
                return;
            }

            // ModelUpdated is raised only when the record exists and actually removed an item, and
            // it receives the removed snapshot.
            if (records.TryGetValue(modelId.Value, out var handler2) && handler2.TryRemoveItem(message, out var model))
            {
                ModelUpdated?.Invoke(model);
            }
        }

        private void HandleModel(PortfolioModelMessage message)
        {
            // Records are looked up by ModelVersion. A message for an unknown record is dropped
            // and no event is raised.
            if (!records.TryGetValue(message.ModelVersion, out var handler))
            {
                return;
            }

            // ModelSnapshot is raised whether the item was just added or was already there.
            var model = handler.GetOrAddItem(message);
            ModelSnapshot?.Invoke(model);
        }

        private void HandleSystem(PortfolioSystemMessage message)
        {
            switch (message.Level)
            {
                case ModelKind.Created:
                {
                    var portfolio = ModelRecord.Create(message, this);
                    // This attaches the delegate that AccountsChanged holds at this moment.
                    // Listeners added to AccountsChanged later are not reached through this
                    // record, and if AccountsChanged has no listeners, nothing is attached.
                    portfolio.EventSource.Changed += AccountsChanged;
                    // Assigning through the indexer overwrites any record already stored under the
                    // same SystemCode.
                    records[message.SystemCode] = portfolio;

                    break;
                }
                case ModelKind.Updated:
                {
                    if (records.TryGetValue(message.SystemCode, out var existing))
                    {
                        existing.ApplyUpdate(message);
                    }

                    break;
                }
                case ModelKind.Removed:
                {
                    if (records.TryRemove(message.SystemCode, out var removed))
                    {
                        // This removes the delegate that AccountsChanged holds now. That only
                        // matches what was attached at creation if the listener list has not
                        // changed since.
                        removed.EventSource.Changed -= AccountsChanged;
                    }

                    break;
                }
            }
        }

        private void HandleInvestor(PortfolioInvestorMessage message)
        {
            if (records.TryGetValue(message.InvestorId, out var portfolio))
            {
                portfolio.ApplyAccountChange(message);
            }

            // The reject or error event fires even when no record matches InvestorId. Status is
            // passed as the int argument and Name as the string argument.
            switch (message.Investor)
            {
                case AccountStatus.Rejected:
                    RejectReceived?.Invoke(message.Status, message.Name);
                    break;

                case AccountStatus.Error:
                    ErrorReceived?.Invoke(message.Status, message.Name);
                    break;
            }
        }

        private void HandleInvestor(PortfolioSubscribeMessage message)
        {
            // Fields are carried over by position: SubscriptionId becomes Status, SubscriptionType
            // becomes InvestorId, MaxRows as text becomes Name, and Filter becomes Investor.
            var message2 = new PortfolioInvestorMessage()
            {
                Status = message.SubscriptionId,
                InvestorId = message.SubscriptionType,
                Name = message.MaxRows.ToString(),
                Investor = message.Filter
            };

            HandleInvestor(message2);
        }

        public List<Account> GetAvailableAccounts()
        {
            var portfolio = CurrentGroup;

            if (portfolio == null)
            {
                return new List<Account>();
            }

            // Ids that the accounts store cannot resolve are dropped. Except then removes the
            // accounts the record's event source already reports, and it also drops duplicates.
            // For example, ids A, B and C, where C is unknown and B is already grouped, give just
            // A.
            var accountsT = portfolio.AccountIds.Select(x => TradeApplication.Instance.TradeManager.AccountsStore.FindAccount(x)).Where(x => x != null).ToList();

            var diff = portfolio.EventSource.GetAllAccounts();

            var accounts = accountsT.Except(diff).ToList();
            accounts.Sort(new AccountComparer());

            return accounts;
        }

        public ModelRecord CurrentGroup
        {
            //если не подключены к торговому серверу или еше не произебили биндинги счетов с портфелями, возвращаем недействительное значение 
            get 
            {
                var userName = TradeApplication.Instance?.Session?.SelectedAccount?.UserLogin;

                if (string.IsNullOrEmpty(userName))
                {
                    return null;
                }

                // Each read copies all records and returns the first one whose Name equals the
                // login, in the dictionary's enumeration order. If two records share a name, which
                // one is returned is not fixed.
                return AllRecords.Find(x => x.Name == userName);
            }
        }

        public int? CurrentGroupId => CurrentGroup?.ModelId;

        /// <summary>
        /// The result is never null. With no current record it is a new empty list; otherwise it is
        /// the record's own Items list, not a copy.
        /// </summary>
        public List<PortfolioSnapshot> CurrentModels => CurrentGroup?.Items ?? new List<PortfolioSnapshot>();

        public void ClearGroups()
        {
            // Handlers are detached before the dictionary is cleared, so the discarded records
            // stop forwarding their Changed events.
            foreach (var portfolio in records.Values)
            {
                portfolio.EventSource.Changed -= AccountsChanged;
            }

            records.Clear();
        }

        public PortfolioSnapshot GetModel(int modelId)
        {
            var portfolio = CurrentGroup;

            if (portfolio == null)
            {
                return null;
            }

            var model = portfolio.FindItem(modelId);

            return model;
        }

        public Allocation GetInstrumentMetrics(IInstrument instrument, Account account)
        {
            if (instrument == null || account == null)
            {
                return null;
            }

            var portfolio = CurrentGroup;

            if (portfolio == null)
            {
                return null;
            }

            // The account id is first mapped to a model id through the record's event source.
            // GetModel then reads CurrentGroup again before looking the model up.
            var accountId = portfolio.EventSource.GetModelIdForAccount(account.AccountId);

            var model = GetModel(accountId);

            if (model == null)
            {
                return null;
            }

            // The allocation is matched by the instrument's TradableId and RouteId. A null at any
            // earlier step returns null.
            return model.FindAllocation(instrument.TradableId, instrument.RouteId);
        }        

        private void OnBlockTransferFinished(object sender, EventArgs e)
        {
            RequestPortfolioData();
        }
    }
}
