/*
 * Answers instrument lookups by routing them: portfolio and instrument-history descriptions, and
 * route -10, go to a local portfolio store built in the constructor, and everything else goes to
 * the Instruments of the data manager's current DCache. That cache is re-read on every call, so a
 * change of active cache in the manager takes effect for every later lookup. SubscribeDataCache
 * wires a cache's change events into this class. Added batches are either raised at once or held
 * in _pendingInstruments until FlushPendingInstruments releases them as one batch. Update events
 * are relayed directly, and the interface-named members near the end forward to the same lookups
 * and events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Charting;
using OrderTypes;
using SymbolOptions;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Routes;

namespace App.DataSource
{
    public class InstrumentLookupAggregator : InstrumentCache2, IInstrumentProvider
    {
        /// <summary>
        /// Route id that FindInstrument treats as the local portfolio store instead of a connection
        /// route; FindInstruments returns an empty list for it, as for every other negative id.
        /// </summary>
        private const int PortfolioRouteId = -10;

        private TradingDataManager _dataManager;
        /// <summary>
        /// Built in the constructor with this aggregator passed in; FindLocalInstrument and
        /// RemoveInstrument look up its entries by name.
        /// </summary>
        private App.Trading.MultiInstruments.PortfolioInstrumentManager _localStore;

        /// <summary>
        /// Goes straight to the active cache's option lookup, with no portfolio branch and no null
        /// check on the cache, so an active cache is a precondition.
        /// </summary>
        public IInstrument FindInstrumentById(string instrId, int routeId)
        {
            return ActiveCache.Instruments.GetOptionInstrument(instrId, routeId);
        }

        public IInstrumentRegistry LocalInstruments => _localStore;

        public InstrumentPreferences Preferences { get; }


        private List<DataCache2> DataCaches => _dataManager.DataCaches;

        /// <summary>
        /// Read through _dataManager on each access rather than stored, so swapping DCache in the
        /// manager redirects every member that uses it.
        /// </summary>
        private DataCache2 ActiveCache => _dataManager.DCache;

        /// <summary>
        /// Order matters: _dataManager is set before the store is built because the store receives
        /// it, and Preferences is created last, once the store exists.
        /// </summary>
        public InstrumentLookupAggregator(TradingDataManager multiDataCache)
        {
            _dataManager = multiDataCache;
            _localStore = new App.Trading.MultiInstruments.PortfolioInstrumentManager(_dataManager, this);
            Preferences = new InstrumentPreferences(this);
        }
        /// <summary>
        /// A null description yields a completed task holding null rather than a faulted one. Local
        /// kinds complete synchronously, and other kinds use the cache's LookupInstrumentAsync,
        /// whereas FindInstrumentAsync uses GetInstrumentAsync. The active cache must exist on this
        /// path.
        /// </summary>
        public Task<IInstrument> GetInstrumentAsync(InstrumentDescription instrumentDescription)
        {
            if (instrumentDescription == null)
               return Task.FromResult<IInstrument>(null);

            if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO || instrumentDescription.InstrumentType == InstrumentTypeEnum.INS_HISTORY)
                return Task.FromResult<IInstrument>(FindLocalInstrument(instrumentDescription.InstrumentName));

            return ActiveCache.Instruments.LookupInstrumentAsync(instrumentDescription);
        }
        /// <summary>
        /// Two tiers: first GetInstrument, which covers the local store and already-loaded
        /// instruments, then the cache's FindCachedInstrument. A portfolio description missing from
        /// the store therefore still falls through to the connection cache.
        /// </summary>
        public IInstrument FindCachedInstrument(InstrumentDescription instrumentDescription)
        {
            if (instrumentDescription == null)
                return null;

            var instr = GetInstrument(instrumentDescription);
            if (instr != null)
                return instr;

            return _dataManager.DCache?.Instruments.FindCachedInstrument(instrumentDescription);
        }
        public Task<IInstrument> FindInstrumentAsync(InstrumentDescription instrumentDescription)
        {
            if (instrumentDescription == null)
                return Task.FromResult<IInstrument>(null);

            if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO || instrumentDescription.InstrumentType == InstrumentTypeEnum.INS_HISTORY)
                return Task.FromResult<IInstrument>(FindLocalInstrument(instrumentDescription.InstrumentName));

            return ActiveCache.Instruments.GetInstrumentAsync(instrumentDescription);
        }
        /// <summary>
        /// Synchronous core behind FindLoadedInstrument, the description indexer,
        /// FindInstrument(InstrumentDescription) and the first tier of FindCachedInstrument; it
        /// returns null when no cache is active.
        /// </summary>
        public IInstrument GetInstrument(InstrumentDescription instrumentDescription)
        {
            if (instrumentDescription == null)
                return null;

            if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO || instrumentDescription.InstrumentType == InstrumentTypeEnum.INS_HISTORY)
                return FindLocalInstrument(instrumentDescription.InstrumentName);

            return _dataManager.DCache?.Instruments.FindLoadedInstrument(instrumentDescription);
        }

        public IInstrument FindLoadedInstrument(InstrumentDescription instrumentDescription) => GetInstrument(instrumentDescription);

        public IInstrument this[InstrumentDescription instrumentDescription] => GetInstrument(instrumentDescription);

        /// <summary>The instrument of this name (null when none is loaded).</summary>
        public IInstrument this[string instrumentName] => GetInstrumentByName(instrumentName);

        /// <summary>
        /// Prefixes the tradable id with InstrumentDescription.ContiniousPrefix and looks that name
        /// up on each route mapped to the quote route, skipping routes with no match. For example,
        /// if the quote route maps to routes 3 and 7 and only 7 holds the continuous instrument,
        /// the list has one entry. Without a cache, route cache or tradable id, it returns an empty
        /// list, not null.
        /// </summary>
        public List<IInstrument> GetRelatedContiniousInstruments(string tradableId, int quoteRouteId)
        {
            List<IInstrument> result = new List<IInstrument>();
            DataCache2 cache = ActiveCache;
            if (cache?.RouteCache == null || string.IsNullOrEmpty(tradableId))
                return result;
            foreach (int routeId in cache.RouteCache.GetRouteIdsForQuoteRoute(quoteRouteId))
            {
                IInstrument continuous = cache.Instruments.GetInstrumentByTradableRoute(InstrumentDescription.ContiniousPrefix + tradableId, routeId);
                if (continuous != null)
                    result.Add(continuous);
            }
            return result;
        }

        /// <summary>
        /// For route -10 the tradable id is used as a local-store name; any other route queries the
        /// active cache and yields null when none is active.
        /// </summary>
        public IInstrument FindInstrument(string tradableId, int routeId)
        {
            if (routeId == PortfolioRouteId)
                return FindLocalInstrument(tradableId);

            return ActiveCache?.Instruments.GetInstrumentByTradableRoute(tradableId, routeId);
        }

        

        /// <summary>
        /// Negative route ids, including the portfolio route, give an empty list, while a missing
        /// active cache gives null instead.
        /// </summary>
        public List<IInstrument> FindInstruments(string tradableID, int routeID)
        {
            if (routeID < 0)
                return new List<IInstrument>();

            return ActiveCache?.Instruments.GetInstrumentsByDataSource(tradableID, routeID);
        }

        private IInstrument FindLocalInstrument(string name)
        {
            var instr = _localStore.FindInstrument(name);
            if (instr != null)
                return instr;

            return null;
        }
        /// <summary>
        /// When a cache is active, it alone decides the description, including for a null
        /// underlier; only without a cache does the instrument's own description get returned.
        /// </summary>
        public InstrumentDescription GetDescription(IInstrument underlier)
        {
            if (_dataManager.DCache != null)
            {
                return _dataManager.DCache.Instruments.GetUnderlyingDescription(underlier);
            }

            if (underlier == null)
                return null;

            return underlier.InstrumentDescription;
        }
        /// <summary>
        /// Returns the cache's future chain for the source, or null rather than an empty list when
        /// no cache is active.
        /// </summary>
        public List<IInstrument> FindInstrumentsByQuery(MarketDataSource param)
        {
            if (_dataManager.DCache != null)
            {
                return _dataManager.DCache.Instruments.GetFutureChain(param);
            }

            return null;
        }

        /// <summary>
        /// Short-circuits to false without a cache, so the callback is never handed on; otherwise
        /// the result and any callback invocation come from RequestOptionContracts.
        /// </summary>
        public bool LoadOptionChain(Action<List<IInstrument>> callback, long contractID, IInstrument baseOptInstrument)
        {
            return _dataManager.DCache != null && _dataManager.DCache.Instruments.RequestOptionContracts(callback, contractID, baseOptInstrument);
        }

        /// <summary>
        /// Returns the cache's option chain, in contrast to FindInstrumentsByQuery, which returns
        /// the future chain; it gives null without a cache.
        /// </summary>
        public List<IInstrument> GetInstrumentsByQuery(MarketDataSource param)
        {
            if (_dataManager.DCache != null)
            {
                return _dataManager.DCache.Instruments.GetOptionChain(param);
            }
            return null;
        }

        /// <summary>
        /// Forwards every argument unchanged through the IInstrumentProvider interface of the
        /// cache's instrument store, and returns null when no cache is active.
        /// </summary>
        public List<IInstrument> SearchInstruments(WaitCallback callback, CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode =false,byte? delivery = null)
        {
            var dataCache = _dataManager.DCache;
            if (dataCache == null)
                return null;

            return ((IInstrumentProvider)dataCache.Instruments).SearchInstruments(callback,cancellationToken, filterName, exchanges, instrumentTypes,generateStrikes,OptionMasterLookupMode, delivery);
        }
        public List<IInstrument> FindInstrumentsByAsset(string assetName)
        {
            return _dataManager.DCache?.Instruments.GetInstrumentsByAsset(assetName);
        }

        /// <summary>
        /// Also serves the string indexer; the name goes to the cache's store through
        /// IInstrumentProvider, and a missing cache gives null.
        /// </summary>
        public IInstrument GetInstrumentByName(string instrumentName, bool useDisplayName = false)
        {
            var dataCache = _dataManager.DCache;
            if (dataCache == null)
                return null;

            return ((IInstrumentProvider)dataCache.Instruments).GetInstrumentByName(instrumentName, useDisplayName);
        }

        /// <summary>
        /// Tries the string form first through FindInstrument, so 42 becomes "42", and route -10
        /// checks the local store by that name. If nothing is found, it falls back to the cache's
        /// numeric GetInstrumentByIds.
        /// </summary>
        public IInstrument GetInstrumentByTradableId(long tradableID, int routeID)
        {
            var res = FindInstrument(tradableID.ToString(), routeID);
            if (res != null)
                return res;

            return _dataManager.DCache?.Instruments.GetInstrumentByIds(tradableID, routeID);
        }
        /// <summary>
        /// Portfolio instruments come first, and only when the Portfolio flag is set and the
        /// manager allows FUNCTION_INSTRUMENT_PORTFOLIO. The active cache's matches are appended
        /// after them, and that call needs an active cache.
        /// </summary>
        public List<IInstrument> GetInstrumentsByType(SymbolOptions2 lookupInstrumentType)
        {
            List<IInstrument> instrs = new List<IInstrument>();

            if (lookupInstrumentType.HasFlag(SymbolOptions2.Portfolio) && _dataManager.IsFunctionAllowed("FUNCTION_INSTRUMENT_PORTFOLIO", null))
            {
                instrs.AddRange(_localStore.Instruments.ToArray());
            }

            instrs.AddRange(ActiveCache.Instruments.GetInstrumentsByType(lookupInstrumentType));

            return instrs;
        }

        /// <summary>
        /// False both when no cache is active and while its instruments are still loading;
        /// comparing with true turns the null from conditional access into false.
        /// </summary>
        public bool InstrumentsReady => _dataManager.DCache?.Instruments.IsLoaded == true;

        /// <summary>
        /// Requires an active cache, unlike GetCachedInstruments below, which returns null when the
        /// manager or its cache is missing.
        /// </summary>
        public List<IInstrument> GetAllInstruments()
        {
            return ActiveCache.Instruments.GetAllInstruments();
        }
        
        public List<IInstrument> GetCachedInstruments()
        {
            return _dataManager?.DCache?.Instruments.GetAllInstruments();
        }

        /// <summary>
        /// Holds batches from a cache that is ready, is not the tester route and whose instruments
        /// are not yet loaded, until FlushPendingInstruments is called.
        /// </summary>
        List<IInstrument> _pendingInstruments = new List<IInstrument>();

        /// <summary>
        /// The buffer is copied and cleared before raising, so handlers get a stable array and the
        /// buffer is already empty if a handler adds more. Exceptions raised while notifying do not
        /// reach the caller.
        /// </summary>
        internal void FlushPendingInstruments()
        {
            if (_pendingInstruments.Count > 0)
            {
                try
                {

                    var t = _pendingInstruments.ToArray();

                    _pendingInstruments.Clear();

                    RaiseInstrumentAdded(t);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The sender is taken from the first instrument's DataCache, so an empty array returns
        /// early instead of being indexed. A flushed batch reports that first instrument's cache
        /// for the whole array.
        /// </summary>
        private void RaiseInstrumentAdded(IInstrument[] arr)
        {
            if (arr.Length == 0)
                return;

            if (_instrumentAdded != null)
            {
                _instrumentAdded(arr[0].DataCache, arr);
            }

           
        }

        /// <summary>
        /// Raises immediately when the sender is not ready, is the tester route or has finished
        /// loading; otherwise the batch waits in _pendingInstruments. For example, a ready
        /// non-tester cache mid-load is buffered.
        /// </summary>
        private void OnInstrumentsLoaded(DataCache2 sender, IInstrument[] instr)
        {
            if (!sender.IsReady || sender.RouteName == RouteNames.TESTER.ToString() || sender.Instruments.IsLoaded)
            {
                RaiseInstrumentAdded(instr);
                return;
            }

            _pendingInstruments.AddRange(instr);
        }

        /// <summary>
        /// Each call adds another handler pair, so subscribing the same cache twice delivers each
        /// of its events twice.
        /// </summary>
        public void SubscribeDataCache(DataCache2 dataCache)
        {
            dataCache.Instruments.InstrumentChanged += OnInstrumentsLoaded;
            dataCache.Instruments.InstrumentUpdated += OnInstrumentUpdated;
        }

        event InstrumentsEventHandler _instrumentAdded;
        /// <summary>
        /// Lock-free add: combine with a snapshot and publish with CompareExchange, retrying if
        /// another thread replaced the delegate in between, so concurrent subscriptions are not
        /// lost.
        /// </summary>
        public event InstrumentsEventHandler InstrumentAdded
        {
            add
            {
                var handler = _instrumentAdded;
                InstrumentsEventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    InstrumentsEventHandler newHandler = (InstrumentsEventHandler)System.Delegate.Combine(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref _instrumentAdded, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
            // Same retry loop as add, removing the handler from the snapshot instead of appending
            // it.
            remove
            {
                var handler = _instrumentAdded;
                InstrumentsEventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    InstrumentsEventHandler newHandler = (InstrumentsEventHandler)System.Delegate.Remove(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref _instrumentAdded, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
        }

        public IInstrument FindUnderlyingInstrument(string instrumentID, int routeID, string underlierTradableID)
        {
            return _dataManager.DCache?.Instruments.FindInstrumentForUnderlier(instrumentID, routeID, underlierTradableID);
        }

        public List<string> GetVendorNames()
        {
            return _dataManager.GetVendorNames();
        }

        /// <summary>
        /// Passes the cache and the tradable id string to InstrumentSelected subscribers, if any
        /// are attached.
        /// </summary>
        private void OnInstrumentSelected(DataCache2 dCach,string instrument)
        {
            if (_instrumentSelected != null)
            {
                _instrumentSelected(dCach, instrument);
            }
        }

        private event InstrumentCache.InstrumentBarHandler _instrumentSelected;
        /// <summary>
        /// dCache, InstrumentTradableID
        /// </summary>
        public event InstrumentCache.InstrumentBarHandler InstrumentSelected
        {
            // Same compare-and-swap retry as the InstrumentAdded accessors.
            add
            {
                var handler = _instrumentSelected;
                InstrumentCache.InstrumentBarHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    InstrumentCache.InstrumentBarHandler newHandler = (InstrumentCache.InstrumentBarHandler)System.Delegate.Combine(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref _instrumentSelected, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
            remove
            {
                var handler = _instrumentSelected;
                InstrumentCache.InstrumentBarHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    InstrumentCache.InstrumentBarHandler newHandler = (InstrumentCache.InstrumentBarHandler)System.Delegate.Remove(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref _instrumentSelected, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
        }



        /// <summary>
        /// Relays single-instrument updates from every subscribed cache without filtering, unlike
        /// added batches, which may be buffered.
        /// </summary>
        private void OnInstrumentUpdated(DataCache2 sender, IInstrument instr)
        {
            if (_instrumentUpdated != null)
            {
                _instrumentUpdated(sender, instr);
            }
        }



        private event InstrumentEventHandler _instrumentUpdated;
        public event InstrumentEventHandler InstrumentUpdated
        {
            // Same compare-and-swap retry as the InstrumentAdded accessors.
            add
            {
                var handler = _instrumentUpdated;
                InstrumentEventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    InstrumentEventHandler newHandler = (InstrumentEventHandler)System.Delegate.Combine(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref _instrumentUpdated, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
            remove
            {
                var handler = _instrumentUpdated;
                InstrumentEventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    InstrumentEventHandler newHandler = (InstrumentEventHandler)System.Delegate.Remove(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref _instrumentUpdated, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
        }
        

        /// <summary>
        /// These queries return null when no cache is active, unlike the wrappers further down that
        /// substitute empty lists.
        /// </summary>
        public List<IInstrument> FindOptionChains(string instrumentId)
        {
            return ActiveCache?.Instruments.GetNonFixedInstrumentsByInstrumentId(instrumentId);
        }

        public List<IInstrument> FindInstrumentsByRoute(string instrumentId, int routeId)
        {
            return ActiveCache?.Instruments.GetInstrumentsByIdAndRoute(instrumentId, routeId);
        }

        /// <summary>
        /// Runs the same cache query as FindInstrumentsByTradableId.
        /// </summary>
        public List<IInstrument> FindRelatedInstruments(string tradableId)
        {
            return ActiveCache?.Instruments.GetInstrumentsByTradableId(tradableId);
        }

        public List<IInstrument> FindInstrumentsByTradableId(string tradableID)
        {
            return ActiveCache?.Instruments.GetInstrumentsByTradableId(tradableID);
        }

        public List<IInstrument> FindInstrumentsByPattern(string pattern)
        {
            return ActiveCache?.Instruments.FilterInstrumentsByPattern(pattern);
        }

        public List<IInstrument> FindInstrumentsByUnderlier(IInstrument underlierInstrument)
        {
            return ActiveCache?.Instruments.GetOptionsForUnderlier(underlierInstrument);
        }

        // The lookups of the instrument interfaces under their names, on the active cache.

        public event InstrumentEventHandler InstrumentsChanged
        {
            // InstrumentsChanged maps onto InstrumentUpdated, the single-instrument event.
            add { InstrumentUpdated += value; }
            remove { InstrumentUpdated -= value; }
        }

        public event InstrumentsEventHandler InstrumentChanged
        {
            // InstrumentChanged, with its batch handler, maps onto InstrumentAdded, so it receives
            // the buffered or immediate added batches.
            add { InstrumentAdded += value; }
            remove { InstrumentAdded -= value; }
        }

        public IInstrument FindInstrument(InstrumentDescription instrumentDescription) => GetInstrument(instrumentDescription);

        public bool IsLoaded => InstrumentsReady;

        /// <summary>
        /// Returns the local portfolio store, not the active connection cache.
        /// </summary>
        public IInstrumentRegistry InstrumentCache => LocalInstruments;

        /// <summary>
        /// Falls back to an empty list when no cache is active.
        /// </summary>
        public List<string> GetExchanges() => ActiveCache?.Instruments.GetExchanges() ?? new List<string>();

        public void TryParseInstrument(string[][] data, out IInstrument instrument)
        {
            // Preset so the out parameter holds null when the parse is skipped for lack of a
            // cache.
            instrument = null;
            ActiveCache?.Instruments.ParseInstrumentFromRows(data, out instrument);
        }

        public List<IInstrument> FindInstrumentsById(string instrumentID) => ActiveCache?.Instruments.GetInstrumentsById(instrumentID) ?? new List<IInstrument>();

        /// <summary>
        /// Replaces the null from FindInstrumentsByTradableId with an empty list.
        /// </summary>
        public List<IInstrument> GetInstrumentsForTradable(string tradableID) => FindInstrumentsByTradableId(tradableID) ?? new List<IInstrument>();

        /// <summary>
        /// A portfolio instrument still in the local store leaves it; the connections' instruments
        /// are the server's and stay. One the store has already dropped (its Unregister disposes
        /// it, and the dispose comes here) is not unregistered again.
        /// </summary>
        public void RemoveInstrument(IInstrument instr)
        {
            // Only the instrument the store holds under that display name is unregistered, so an
            // instrument the store has already dropped is left alone.
            if (instr is global::Trading.Orders.PortfolioInstrument portfolio && _localStore.FindInstrument(portfolio.DisplayName) == portfolio)
                _localStore.Unregister(portfolio);
        }

        public App.Messages.InstrumentListResponse GetInstrumentInfo(IInstrument instrument) => ActiveCache?.Instruments.GetInstrumentTradingRules(instrument);

        public bool IsInstrumentAvailable(IInstrument instrument) => ActiveCache?.Instruments.IsInstrumentAvailable(instrument) ?? false;

        /// <summary>
        /// Checked on the instrument itself rather than through the cache, so no active cache is
        /// needed; a null instrument gives false.
        /// </summary>
        public bool IsInstrumentSubscribed(IInstrument instrument) => instrument != null && instrument.IsSubscribed();
    }
}
