namespace TradeApi.History
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TradeApi.Instruments;
    using Runtime.Script;
    using HistoriConsumeItem = Charting3.ChartHost;
    using ReloadHistoryParams = Charting3.HistoryRequest;
    using Instrument = TradeApi.Instruments.Instrument;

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

            var additionalData = request.GetAdditionalData();
            var period = request.GetPeriod();
            // The time frame of the series: period, data type and additional data. Extended-session
            // hours are left out unless the request asks to load them.
            var additionalDataAndPeriodKey = new Charting3.TimeFrameInfo(period, (int)request.DataType,
                request.GetChartDataType(), additionalData, null, !request.LoadExtendedSession);
            
            HistoriConsumeItem cashItem;
            var loadQuotes = request.SubscribeToQuotes;

            // In testing mode the item is always built from the script's own instrument, whatever
            // the request names.
            if (IsTesting())
            {
                desc = scriptCache.Indicator.InstrumentDescription;
            }
            cashItem = HistoriConsumeItem.GetOrCreate(desc, additionalDataAndPeriodKey, scriptCache.Session,
                loadQuotes, true, false);

            // The owned list can be reached from other threads, for example by Remove. Every
            // access to it takes this same lock. The script context removes these series when the
            // script ends.
            lock (scriptCache.AttachedSeries)
            {
                scriptCache.AttachedSeries.Add(cashItem);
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
            lock (scriptCache.AttachedSeries)
            {
                if (scriptCache.AttachedSeries.Contains(historicalData.CashItem))
                {
                    scriptCache.AttachedSeries.Remove(historicalData.CashItem);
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
        /// A script not yet attached to an indicator is treated as testing; otherwise the
        /// indicator's run mode decides.
        /// </summary>
        private bool IsTesting()
        {
            if (scriptCache.Indicator == null)
            {
                return true;
            }
            return scriptCache.Indicator.CurrentMode == ProjectModel.WatchKind.Testing;
        }

        private void LoadHistory(HistoriConsumeItem ci, ReloadHistoryParams rhp)
        {
            // The item and the parameters travel as one object array. LoadHistoryAsync unpacks
            // them by position, so the order is item first, then parameters.
TradeHistory.ThreadRunner.StartBackground(LoadHistoryAsync, new object[2] { ci, rhp });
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
            // The instrument stays null when the series has none. Subscribers must accept a null
            // instrument.
            Instrument instr = ci != null ? Instrument.InstrumentFactory(ci.GetInstrument()) : null;

            // A subscriber's exception is reported to the script messenger, then rethrown wrapped,
            // with the original kept as the inner exception.
            try
            {
                OnLoaded(HistoricalData.HistoricalDataFactory(scriptCache, ci, instr,
                    HistoricalRequest.GetHistoricalRequest(ci, instr)));
            }
            catch (Exception ex)
            {
                var message = "Exception has occurred in OnLoaded event. Try to check HistoricalDataManager.OnLoad subscribtion(s)";
scriptCache.Indicator?.ReportMessage(message + ": " + ex.Message, false);
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Builds the reload parameters for one item and interval.
        /// </summary>
        private ReloadHistoryParams GetReloadHistoryParams(HistoriConsumeItem ci, Interval interval)
        {
            // The series knows its instrument and time frame; the request gives the time range.
            var rhp = new ReloadHistoryParams();
            rhp.StartTicks = interval.FromUtc.Ticks;
            rhp.EndTicks = interval.ToUtc.Ticks;
            return rhp;
        }

        #endregion
    }
}
