namespace TradeApi.History
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TradeApi.Instruments;
    using TradeApi.ToolBelt;
    using cash;
    using CashManager;
    using com.TalnoNor.Trading.cash;
    using LorbeVik.Cache.Instruments;
    using Runtime.Script;
    using Runtime.Shared;

    /// <summary>
    /// Manages historical instruments data and custom data stores
    /// </summary>
    public sealed partial class HistoricalDataManager
    {
        #region private fields

        /// <summary>
        /// Named stores registered by AddCustom. Names are case-sensitive, and a second add under
        /// the same name replaces the first without disposing it.
        /// </summary>
        private readonly Dictionary<string, CustomData> customHistory;
        #endregion

        #region public actions

        /// <summary>
        /// Delegate occurs when all historical data (that requested before)
        /// is loaded from DataFeed Client
        /// </summary>
        public Action<HistoricalData> OnLoaded;

        /// <summary>
        /// Delegate occurs when history removed
        /// </summary>
        public Action<HistoricalData> OnRemoved;
        #endregion

        #region public methods

        /// <summary>
        /// Creates request to load requested market intervals
        /// </summary>
        /// <param name="request">Request with market interval settings</param>
        /// <param name="interval">Interval to fetch from broker</param>
        /// <returns>Historical Data</returns>
        public HistoricalData Get(HistoricalRequest request, Interval interval)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (request.Instrument == null)
            {
                throw new ArgumentNullException("request.Instrument");
            }

            // The description may be null here. In testing mode it is never used, because the
            // chart's instrument is looked up instead.
            var desc = request.Instrument.InternalInstrument?.InstrumentDescription;

            var chartDataTimeFrames = scriptCache.ScriptManager.TimeFrameInfo;
            var additionalData = request.GetAdditionalData();
            var period = request.GetPeriod();
            // Reuses the shared time-frame key for this period, data type and additional data if
            // one exists, and creates it otherwise. Equal requests therefore share a key.
            var additionalDataAndPeriodKey = chartDataTimeFrames.ReadTimeFrameKeyOrCreate(period, (int)request.DataType,
                request.GetChartDataType(), additionalData);

            // Extended-session hours are filtered out of larger periods unless the request asks to
            // load them.
            additionalDataAndPeriodKey.FilterHoursForLargerPeriod(!request.LoadExtendedSession);
            
            HistoriConsumeItem cashItem;
            var loadQuotes = request.SubscribeToQuotes;

            // In testing mode the item is always built from the script manager's own instrument,
            // whatever the request names, and is tagged with the connection's consumer id instead
            // of the script id.
            if (IsTesting())
            {
                cashItem = HistoriConsumeItem.CopyHCI(scriptCache.ScriptManager.InstrumentDescriptionList()
                    .Where(
                        i =>
                            i.TradableId == scriptCache.ScriptManager.InstrumentDescription.TradableId)
                    .FirstOrDefault(), additionalDataAndPeriodKey,
                    SessionManager.GetCurrentSession().Connection.GetConsumerId(), loadQuotes, true,
                    false);
            }
            else
            {
                // Outside testing the item is tagged with the script id, so it can be matched to
                // this script later.
                cashItem = HistoriConsumeItem.CopyHCI(desc, additionalDataAndPeriodKey, scriptCache.ScriptId,
                    loadQuotes, true, false);
            }

            // The owned list can be reached from other threads, for example by Remove. Every
            // access to it takes this same lock.
            lock (scriptCache.OwnedHistoricalData)
            {
                scriptCache.OwnedHistoricalData.Add(cashItem);
            }

            if (cashItem == null)
            {
                return null;
            }

            // Loading is queued to a worker, so it returns at once. The data comes through
            // OnLoaded when the reload completes.
            LoadHistory(cashItem, GetReloadHistoryParams(cashItem, interval));

            // The returned object can be read before loading ends. Its Count reflects only what
            // has arrived so far.
            return HistoricalData.HistoricalDataFactory(scriptCache, cashItem, request.Instrument, request);
        }

        /// <summary>
        /// Reload instrument data for new interval range
        /// </summary>
        /// <param name="historicalData">HistoricalData to update</param>
        /// <param name="interval">New interval</param>
        public void ChangeInterval(HistoricalData historicalData, Interval interval)
        {

            if (historicalData == null)
            {
                // Unlike Get, a null argument here throws ArgumentException with no parameter
                // name.
                throw new ArgumentException();
            }
            if (historicalData.CashItem == null)
            {
                // Custom stores built on a null item have nothing to reload, so this is silently
                // ignored.
                return;
            }
            LoadHistory(historicalData.CashItem, GetReloadHistoryParams(historicalData.CashItem, interval));
        }

        /// <summary>
        /// Unsubscribe from quotes and remove history
        /// </summary>
        /// <param name="historicalData">Histories to remove</param>
        public void Remove(HistoricalData historicalData)
        {
            if (historicalData == null || historicalData.CashItem == null)
            {
                return;
            }
            // Takes the same lock as Get, so adding and removing owned items cannot interleave.
            lock (scriptCache.OwnedHistoricalData)
            {
                if (scriptCache.OwnedHistoricalData.Contains(historicalData.CashItem))
                {
                    scriptCache.OwnedHistoricalData.Remove(historicalData.CashItem);
                }
            }
            // The item is released outside the lock and whether or not it was found in the owned
            // list. OnRemoved is raised after it.
            historicalData.CashItem.Remove();
            OnRemoved?.Invoke(historicalData);
        }

        /// <summary>
        /// Adds a custom store for additional information
        /// </summary>
        /// <param name="name">Name of store for name</param>
        /// <param name="history">History store</param>
        public void AddCustom(string name, CustomData history)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Invalid name");
            }

            // Overwrites any existing store of this name. The replaced store's item is not
            // disposed here.
            customHistory[name] = history;
        }

        /// <summary>
        /// Gets a custom store for additional information
        /// </summary>
        /// <param name="name">Name of store for name</param>
        public CustomData GetCustom(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Invalid name");
            }
            CustomData cd;
            // Returns null for an unknown name rather than throwing.
            customHistory.TryGetValue(name, out cd);

            return cd;
        }
        /// <summary>
        /// Removes a custom history store
        /// </summary>
        /// <param name="name">Name of store</param>
        public void RemoveCustom(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Invalid name");
            }

            // Removing an unknown name does nothing.
            if (customHistory.ContainsKey(name))
            {
                var item = customHistory[name];
                customHistory.Remove(name);
                // The entry is removed from the dictionary before its item is disposed, so a
                // lookup cannot return a disposed store.
                item.CustomDataCashItem?.Dispose();
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// The dictionary is not synchronized. The custom-store methods assume calls come from a
        /// single thread.
        /// </summary>
        internal HistoricalDataManager(CSharpScript script)
        {
            customHistory = new Dictionary<string, CustomData>();
            scriptCache = script.ScriptCache;
        }

        internal void HistoryLoaded(HistoriConsumeItem ci)
        {
            HistoryLoaded(ci, EventArgs.Empty);
        }
        #endregion

        #region private methods

        /// <summary>
        /// No script manager is treated as testing. Callers on the testing path then read
        /// ScriptManager members.
        /// </summary>
        private bool IsTesting()
        {
            if (scriptCache.ScriptManager == null)
            {
                return true;
            }

            return ((IProjectSettings)scriptCache.ScriptManager).ProjectType == ScriptProjectType.Testing;
        }

        private void LoadHistory(HistoriConsumeItem ci, ReloadHistoryParams rhp)
        {
            // The item and the parameters travel as one object array. LoadHistoryAsync unpacks
            // them by position, so the order is item first, then parameters.
            WorkerPool.QueueUserWorkItem(LoadHistoryAsync, new object[2] { ci, rhp });
        }

        private void LoadHistoryAsync(object obj)
        {
            var ci = (HistoriConsumeItem)((object[])obj)[0];
            var rhp = (ReloadHistoryParams)((object[])obj)[1];
            // The completion callback is HistoryLoaded(object, EventArgs), which raises OnLoaded.
            ci.Reload(0, HistoryLoaded, true, rhp);
        }

        private void HistoryLoaded(object sender, EventArgs e)
        {
            // With no subscriber there is no work to do, so the instrument lookup is skipped too.
            if (OnLoaded == null)
            {
                return;
            }
            var ci = sender as HistoriConsumeItem;
            Instrument instr = null;
            // The instrument stays null when the item has no data feed or description. Subscribers
            // must accept a null instrument.
            if (ci != null && ci.DataFeed != null && ci.DataFeed.GetInstrumentDescription() != null)
            {
                instr =
                    Instrument.InstrumentFactory(
                        ((InstrumentsProvider) (ci.DataFeed.GetInstrumentDescription().GetBroker()))
                            .GetOrCreateInternalInstrument(ci.GetInstrumentId()));
            }

            // A subscriber's exception is reported to the script messenger, then rethrown wrapped,
            // with the original kept as the inner exception.
            try
            {
                OnLoaded(HistoricalData.HistoricalDataFactory(scriptCache, ci, instr,
                    HistoricalRequest.GetHistoricalRequest(ci)));
            }
            catch (Exception ex)
            {
                var message = "Exception has occurred in OnLoaded event. Try to check HistoricalDataManager.OnLoad subscribtion(s)";
                scriptCache.Messenger?.AddMessage(message + ": " + ex.Message, false);
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Builds the reload parameters for one item and interval. The account is an empty string
        /// when no session or account is available.
        /// </summary>
        private ReloadHistoryParams GetReloadHistoryParams(HistoriConsumeItem ci, Interval interval)
        {
            var rhp = new ReloadHistoryParams();
            rhp.SetInstrumentType(ci.TimeFrameInfoItem.GetInstrumentType());
            rhp.FromDate = interval.ToUtc.Ticks;
            rhp.ToDate = interval.FromUtc.Ticks;
            if (IsTesting())
            {
                var description = scriptCache.ScriptManager.InstrumentDescriptionList()
                    .FirstOrDefault(
                        i =>
                            i.TradableId == scriptCache.ScriptManager.InstrumentDescription.TradableId);

                // Testing mode resolves the instrument through the current connection's broker
                // instead of through the item.
                var provider = (InstrumentsProvider)SessionManager.GetCurrentSession().Connection.GetBroker();
                rhp.SetInstrument(provider.GetOrCreateInternalInstrument(description));
            }
            else
            {
                rhp.SetInstrument(ci.GetInstrument());
            }

            // Each step of this chain can be null, so every part is checked before AccountId is
            // read.
            var ctr = SessionManager.GetCurrentSession()?.Connection;
            rhp.Account = ctr != null && ctr.GetAccountInfo() != null && ctr.GetAccountInfo().Account != null
                ? ctr.GetAccountInfo().Account.AccountId
                : "";
            return rhp;
        }

        #endregion
    }
}
