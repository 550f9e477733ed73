/*
 * Keeps the latest quote state for each tradable id and route id, and passes incoming quote
 * messages to chart series and listeners. Messages pushed onto the inherited EventQueue are
 * handled in OnProcess. It first updates the matching portfolio instruments and their session
 * period, then stores the last quote or trade, feeds the entry's series and finally notifies the
 * registered listeners. Subscriptions become one queued command per flag, each carrying
 * SubscribeInternal or UnsubscribeInternal. Those send a vendor request only when the first
 * listener arrives or the last one leaves. History-type lookups and the continuous-instrument
 * lookups in the subscribe paths depend on the DataProvider and VendorName being set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LorbeVik.Cache.Instruments;
using Utilities;
using OrderTypes;
using App.Messages;
using App.Alerts;
using ProjectModel;
using Charting;
using Charting3;
using Indicators;
using History;
using Runtime.Shared;
using Runtime.Script;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using QuoteCacheEntry = Trading.Orders.InstrumentQuoteState;
using CashItemContainer = Trading.Orders.SeriesRegistry;

namespace TradeHistory
{
    /// <summary>
    /// Serves as both the quote message queue and the quote controller, so the same object receives
    /// vendor messages, holds per-instrument quote state and hands out chart series and indicators.
    /// </summary>
    public class QuoteCache : EventQueue<QuoteMessage>, QuoteController, ConnectionBase, IResubscribable
    {
        /// <summary>
        /// [tradableId][routeId]
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, QuoteCacheEntry>> containers = new ConcurrentDictionary<string, ConcurrentDictionary<int, QuoteCacheEntry>>();

        /// <summary>
        /// Holds series for instruments it recognises through IsKnownInstrument. Those instruments
        /// bypass the per-entry series caches in the indexer, CreateCalculator and AddIndicator. It
        /// is constructed with this cache as its owner.
        /// </summary>
        private readonly CashItemContainer cashItemStore;

        /// <summary>
        /// Reload callback
        /// </summary>
        private HistoryLoadingHandler reloadHandler;

        /// <summary>
        /// Subscribe request delegate
        /// </summary>
        private SubscribeVendorHandler subscribeHandler;

        /// <summary>
        /// Unsubscribe request delegate
        /// </summary>
        private SubscribeVendorHandler unsubscribeHandler;

        /// <summary>
        /// Buffered subscription commands
        /// </summary>
        private readonly MessageProcessor subscriptionQueue = new MessageProcessor("QuoteCache subscription quee", true);

        /// <summary>
        /// Taken only by the TimeFrameInfo indexer, so concurrent series lookups through the
        /// indexers are serialised. Other methods reach GetOrCreateEntry without it and rely on the
        /// concurrent dictionaries instead.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Refreshed whenever VendorName or DataProvider is assigned. It stays null until
        /// DataProvider is set, and GetHistoryType then falls back to 1.
        /// </summary>
        internal DataCache2 vendorCatalog;
        /// <summary>
        /// Exposed read-only through ServerTimeZone; nothing in this class changes it after
        /// construction.
        /// </summary>
        public int serverTimeZoneOffset = 0;
        /// <summary>
        /// The type of the prices the cache holds; the back tester gives its cache the tested
        /// instrument's cache's type.
        /// </summary>
        public int PriceTypeId;
        /// <summary>
        /// Starts empty so that the DataProvider setter can call GetDataCache before any vendor
        /// name has been assigned.
        /// </summary>
        private string vendorName = "";
        private TradingDataManager dataManager;

        /// <summary>
        /// Chooses which handler Resubscribe sends the rebuilt subscription lists through.
        /// </summary>
        public enum SubscribeKind
        {
            Unsubscribe,
            Subscribe
        }

        /// <summary>
        /// Both the message queue base and the series registry are set up here. The registry
        /// receives this instance so its series can refer back to this cache.
        /// </summary>
        public QuoteCache() : base("QuoteCache", true)
        {
            // Any series registry needs this owner from the start, because the indexers consult it
            // before any entry exists.
            cashItemStore = new CashItemContainer(this);
        }

        /// <summary>
        /// Clears buffer (setting it to null values) and unsubscribes all.
        /// Optionally deletes all caches too.
        /// </summary>
        public void ResetCaches(bool deleteCaches = false)
        {
            // Empty non-actual messages from buffer
            ClearBuffer();

            // Clear all lastquotes and unsubscribes all
            foreach (var entries in containers.Values)
            {
                foreach (var container in entries.Values)
                {
                    // The map itself is left intact here, so listeners' entries keep their keys;
                    // only deleteCaches removes them.
                    container.ResetState();
                }
            }

            if (deleteCaches)
            {
                // Later lookups through GetOrCreateEntry then create fresh, empty entries.
                containers.Clear();
            }
        }

        public void ResetInstrument(InstrumentDescription instrDescr)
        {
            // Creates the entry when absent, so resetting an instrument that was never seen leaves
            // an empty entry behind; only a null instrument yields null and is skipped.
            QuoteCacheEntry container = GetOrCreateEntry(instrDescr);

            container?.ResetState();
        }

        /// <summary>
        /// Builds a text key from the serialized instrument and, when a time frame is given, its
        /// period, history type, chart data type, additional key and session flag, each joined by
        /// "$". For example, period 5 and history type 1 give the serialized instrument followed by
        /// "$5$1$" and the remaining fields. With useBasePeriod the period comes from GetTimePeriod
        /// instead of Period. A plan adds its Id as the final field.
        /// </summary>
        public static string BuildCacheKey(InstrumentDescription symbol, TimeFrameInfo timeFrameInfo, bool useBasePeriod)
        {
            string sKey = symbol.Serialize();
            // With a null time frame the key is the serialized instrument alone, so every time
            // frame of that instrument then shares one key.
            if (TimeFrameInfo.AreNotEqual(timeFrameInfo, null))
            {
                sKey += "$" +
                    (useBasePeriod ? (int)timeFrameInfo.GetTimePeriod() : timeFrameInfo.Period).ToString()
                    + "$" + timeFrameInfo.HistoryType.ToString()
                    + "$" + timeFrameInfo.ChartDataType.ToString()
                    + "$" + timeFrameInfo.AdditionalKey + "$" + timeFrameInfo.OnlyMainSession.ToString();
                if (timeFrameInfo.Plan != null)
                {
                    sKey += "$" + timeFrameInfo.Plan.Id;
                }
            }

            return sKey;
        }

        /// <summary>
        /// Lets DataReloaded subscribers rewrite the loaded list in place, which is why data is
        /// passed by ref. With no subscribers the list is returned unchanged.
        /// </summary>
        public virtual void CallOnReload(ref List<BaseInterval> data, HistoryRequest historyParams)
        {
            reloadHandler?.Invoke(this, ref data, historyParams);
        }


        /// <summary>
        /// Adds and removes handlers without a lock. Each pass combines the current delegate with
        /// the value, and CompareExchange stores the result only if no other thread replaced the
        /// field in between; otherwise the loop retries with the newer delegate.
        /// </summary>
        public event HistoryLoadingHandler DataReloaded
        {
            add
            {
                HistoryLoadingHandler tempDelegate = reloadHandler;
                HistoryLoadingHandler tickStartDelegate;
                do
                {
                    tickStartDelegate = tempDelegate;
                    HistoryLoadingHandler tempVar = tickStartDelegate + value;
                    tempDelegate = Interlocked.CompareExchange(ref reloadHandler, tempVar, tickStartDelegate);
                } while (tempDelegate != tickStartDelegate);
            }
            remove
            {
                HistoryLoadingHandler tempDelegate = reloadHandler;
                HistoryLoadingHandler tickStartDelegate;
                do
                {
                    tickStartDelegate = tempDelegate;
                    HistoryLoadingHandler tempVar = tickStartDelegate - value;
                    tempDelegate = Interlocked.CompareExchange(ref reloadHandler, tempVar, tickStartDelegate);
                } while (tempDelegate != tickStartDelegate);
            }
        }

        /// <summary>
        /// Internal access to the same registry the indexers use, for code that needs series of
        /// known instruments directly.
        /// </summary>
        internal CashItemContainer CashItemStore => cashItemStore;

        public ChartHost this[InstrumentDescription symbol, int period]
        {
            get
            {
                // The history type comes from the vendor catalog, defaulting to 1 when the
                // instrument is unknown there.
                int histType = GetHistoryType(symbol);
                return this[symbol, new TimeFrameInfo(period, histType)];
            }
        }

        public ChartHost this[InstrumentDescription symbol, int period, int historyType]
        {
            get
            {
                return this[symbol, new TimeFrameInfo(period, historyType)];
            }
        }

        /// <summary>
        /// Returns the series for an instrument and time frame, creating it when needed.
        /// Instruments known to the series registry are served from it. All others come from their
        /// quote entry's series cache, which creates that entry on first use. Any exception during
        /// the lookup is swallowed and reported as null.
        /// </summary>
        public ChartHost this[InstrumentDescription instrumentDescription, TimeFrameInfo timeFrameInfo]
        {
            get
            {
                lock (syncRoot)
                {
                    try
                    {
                        if (cashItemStore.IsKnownInstrument(instrumentDescription))
                        {
                            return cashItemStore.GetOrCreateSeries(instrumentDescription, timeFrameInfo);
                        }

                        QuoteCacheEntry container = GetOrCreateEntry(instrumentDescription);
                        return container?.SeriesCache.GetOrCreateQuote(instrumentDescription, timeFrameInfo);
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null only for a null instrument; otherwise it yields an existing or newly
        /// created entry.
        /// </summary>
        public QuoteCacheEntry GetOrCreateEntry(InstrumentDescription instrumentDescription, SubscriptionSource source = SubscriptionSource.Default)
        {
            if (instrumentDescription == null)
            {
                return null;
            }

            // Both keys depend on the source, so one instrument requested through different
            // sources can end up in separate entries with separate listeners.
            int routeId = instrumentDescription.GetQuoteRouteIdForSubscribe(source);
            string tradableId = instrumentDescription.GetTradableIdForSubscribe(source);
            // The entry is created on first lookup. Getters such as
            // GetLastQuote(InstrumentDescription) therefore leave an empty entry behind. FindEntry
            // is the lookup that never creates one. A lookup racing on another thread gets the same
            // entry, so no listener is added to an entry that another then replaces.
            var subContainer = containers.GetOrAdd(tradableId, _ => new ConcurrentDictionary<int, QuoteCacheEntry>());
            return subContainer.GetOrAdd(routeId, _ => new QuoteCacheEntry(instrumentDescription, this));
        }

        /// <summary>
        /// Read-only lookup for callers that already know both keys. It returns null when either
        /// the tradable id or the route id is missing.
        /// </summary>
        private QuoteCacheEntry FindEntry(string tradableId, int routeId)
        {
            if (containers.TryGetValue(tradableId, out var entries))
            {
                if (entries.TryGetValue(routeId, out var container))
                {
                    return container;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Need to correctly display indicators
        /// Basis always first
        /// </summary>
        internal void SortCashItems(InstrumentDescription instrumentDescription, TimeFrameInfo timeFrameInfo)
        {
            // Creates the entry if needed, so sorting an unseen instrument leaves an empty entry
            // and does nothing else.
            var qcc = GetOrCreateEntry(instrumentDescription);
            if (qcc == null)
            {
                return;
            }
            var list = qcc.SeriesCache.PrimaryQuotes;
            SortCashItems(instrumentDescription, timeFrameInfo, list);
        }

        /// <summary>
        /// Swaps at most one pair. It takes the matching items whose HistoryType is 1 and 1000 and
        /// moves whichever has a start index of 0 in front of the other when it currently comes
        /// later. Start indexes are FirstIndex, or LoadedIndex when both FirstIndex values are
        /// above 0. For example, a type 1 item at position 0 with start 5 and a type 1000 item at
        /// position 2 with start 0 are swapped. Any exception is logged, not thrown.
        /// </summary>
        internal static void SortCashItems(InstrumentDescription instrumentDescription, TimeFrameInfo timeFrameInfo, List<ChartHost> list)
        {
            try
            {
                int firstIndex = -1;
                int secondIndex = -1;
                // When several items match, the last one of each HistoryType wins.
                for (int i = 0; i < list.Count; i++)
                {
                    var ci = list[i];
                    if (ci.InstrumentDescription.Equals(instrumentDescription) && TimeFrameInfo.AreEqual(ci.TimeFrame, timeFrameInfo))
                    {
                        if (ci.HistoryType == 1)
                        {
                            firstIndex = i;
                        }
                        else if (ci.HistoryType == 1000)
                        {
                            secondIndex = i;
                        }
                    }
                }

                // Nothing to reorder unless both history types are present for this instrument and
                // time frame.
                if (secondIndex == -1 || firstIndex == -1)
                {
                    return;
                }

                var firstCashItem = list[firstIndex];
                var secondCashItem = list[secondIndex];
                int start1, start2;
                start1 = firstCashItem.FirstIndex;
                start2 = secondCashItem.FirstIndex;
                // When both series have positive FirstIndex values, the comparison uses their
                // loaded positions instead.
                if (start1 > 0 && start2 > 0)
                {
                    start1 = firstCashItem.LoadedIndex;
                    start2 = secondCashItem.LoadedIndex;
                }

                // The two conditions mirror each other: the item whose start is 0 must sit at the
                // lower position. Equal starts, or two starts above 0, leave the list as it is.
                if ((start1 > 0 && start2 == 0 && firstIndex < secondIndex) || (start1 == 0
                        && start2 > 0 && firstIndex > secondIndex))
                {
                    list[firstIndex] = secondCashItem;
                    list[secondIndex] = firstCashItem;
                }
            }
            catch (Exception ex)
            {
                Utils.Log("Critical bug while CI sorting: " + ex.Message);
            }
        }

        /// <summary>
        /// Null while DataProvider is unset; the indicator factory methods below reach
        /// IndicatorModules through this property.
        /// </summary>
        private IndicatorManager IndicatorModules => dataManager?.ModuleStore;

        /// <summary>
        /// Builds a built-in indicator over the given data vector and binds it to the default
        /// instrument at period 1. Its parent series is resolved as in the indexer, but without the
        /// lock and without catching exceptions. It returns null when the name matches no built-in
        /// indicator.
        /// </summary>
        internal IScriptItem CreateCalculator(string name, IDoubleVector data, bool reversal, WatchKind runtimeMode, object[] args)
        {
            // Only built-in indicators are tried here; unlike InitializeIndicator there is no
            // fallback to script modules.
            IScriptItem instance = IndicatorBase.CreateIndicator(name, args);

            if (instance != null)
            {
                if (instance is IndicatorBase indicator)
                {
                    indicator.PriceData = data;
                    indicator.IsMarked = reversal;
                }

                const int period = 1;
                InstrumentDescription instrumentDescription = InstrumentDescription.DefaultInstrumentDescription;
                instance.InstrumentDescription = instrumentDescription;
                int type = GetHistoryType(instrumentDescription);
                // CopyWith keeps the indicator's other time-frame settings and replaces only the
                // period and history type.
                instance.TimeFrameInfo = instance.TimeFrameInfo.CopyWith(period, type);

                if (instance is ScriptIndicator info)
                {
                    info.RuntimeMode = runtimeMode;
                }

                if (cashItemStore.IsKnownInstrument(instrumentDescription))
                {
                    instance.Parent = cashItemStore.GetOrCreateSeries(instrumentDescription, new TimeFrameInfo(period, type));
                }
                else
                {
                    instance.Parent = GetOrCreateEntry(instrumentDescription)?.SeriesCache.GetOrCreateQuote(instrumentDescription,
                            new TimeFrameInfo(period, type));
                }
            }

            return instance;
        }

        /// <summary>
        /// Tries a built-in indicator first. Failing that, it tries a script module found by file
        /// name, registered item, name and then comment, and the first non-null match wins. A
        /// module's inputs are filled from args in order. The result is bound to the symbol and
        /// period with the symbol's history type. Returns null when no lookup finds anything.
        /// </summary>
        public IScriptItem InitializeIndicator(string name, InstrumentDescription symbol, int period, int offset, WatchKind runtimeMode, object[] args)
        {
            IScriptItem instance = IndicatorBase.CreateIndicator(name, args);

            if (instance == null)
            {
                ScriptIndicator baseIndicator = IndicatorModules.LoadByFileName(name);
                // The cast requires the registered item to be a ScriptIndicator, so an item of
                // another type throws instead of falling through to LoadByName.
                baseIndicator = baseIndicator ?? (ScriptIndicator)IndicatorModules.GetItem(name);
                baseIndicator = baseIndicator ?? IndicatorModules.LoadByName(name);
                baseIndicator = baseIndicator ?? IndicatorModules.LoadByComment(name);

                if (baseIndicator != null)
                {
                    baseIndicator.RuntimeMode = runtimeMode;

                    for (int i = 0; i < args.Length + offset
                            && i < baseIndicator.InputCount; i++)
                    {
                        var parameter = baseIndicator.GetInputParameter(i);
                        baseIndicator.SetInputValue(parameter.Address, args[i]);
                    }

                    instance = baseIndicator;
                }
            }

            // Both built-in and script indicators get the symbol and time frame. Only
            // IndicatorBase instances also keep the raw arguments and offset.
            if (instance != null)
            {
                instance.InstrumentDescription = symbol;
                instance.TimeFrameInfo = instance.TimeFrameInfo.CopyWith(period, GetHistoryType(symbol));

                if (instance is IndicatorBase baseIndicator)
                {
                    baseIndicator.InputArguments = args;
                    baseIndicator.InputOffset = offset;
                }
            }

            return instance;
        }

        /// <summary>
        /// Compiles the script into an indicator project through the module store. A non-null
        /// result is bound to the instrument at the given period with that instrument's history
        /// type.
        /// </summary>
        public IScriptItem CreateScriptedIndicator(ICSharpScript instance, InstrumentDescription instrDescr, int period)
        {
            var result = IndicatorModules.CreateFromScript(instance, ProjectType.Indicator);

            if (result != null)
            {
                result.InstrumentDescription = instrDescr;
                result.TimeFrameInfo = result.TimeFrameInfo.CopyWith(period, GetHistoryType(instrDescr));
            }

            return result;
        }


        /// <summary>
        /// Creates the entry when absent, so a book is returned for any non-null instrument, even
        /// one that was never subscribed.
        /// </summary>
        public SpreadBook GetLevel2Cash(InstrumentDescription instrumentDescription)
        {
            return GetOrCreateEntry(instrumentDescription)?.Details;
        }

        /// <summary>
        /// Like the other instrument-based getters, this creates the entry as a side effect. The
        /// overload taking tradable and route ids does not.
        /// </summary>
        public Quote1Message GetLastQuote(InstrumentDescription instrDescr)
        {
            return GetOrCreateEntry(instrDescr)?.LastQuote1;
        }

        /// <summary>
        /// Uses the keys as given and returns null when either is unknown, leaving the map
        /// untouched.
        /// </summary>
        public Quote1Message GetLastQuote(string tradableId, int routeId)
        {
            return FindEntry(tradableId, routeId)?.LastQuote1;
        }

        /// <summary>The instrument's last quote (= GetLastQuote(instrument.InstrumentDescription)); null without an instrument.</summary>
        public Quote1Message GetLastQuote(IInstrument instrument)
        {
            return instrument == null ? null : GetLastQuote(instrument.InstrumentDescription);
        }

        /// <summary>
        /// Returns the stored LastQuote3, which OnProcess sets from messages of type 4.
        /// </summary>
        public Quote3Message GetLastTrade(InstrumentDescription instrDescr)
        {
            return GetOrCreateEntry(instrDescr)?.LastQuote3;
        }

        public Quote3Message GetLastTrade(string tradableId, int routeId)
        {
            return FindEntry(tradableId, routeId)?.LastQuote3;
        }

        /// <summary>
        /// Get instrument price message which specifics changes
        /// (current status,booking end band, etc)
        /// </summary>
        public InstrumentPricesMessage GetInstrumentPrices(InstrumentDescription instrumentDescription)
        {
            // Returns the entry's stored prices message and creates the entry when absent.
            return GetOrCreateEntry(instrumentDescription)?.LastPrices;
        }

        /// <summary>
        /// Handlers receive every vendor subscribe request built in this class; invoking them is
        /// the only way a subscription reaches the data source.
        /// </summary>
        public event SubscribeVendorHandler SubscribeRequested
        {
            add
            {
                SubscribeVendorHandler tempDelegate = subscribeHandler;
                SubscribeVendorHandler tickStartDelegate;
                do
                {
                    tickStartDelegate = tempDelegate;
                    SubscribeVendorHandler tempVar = tickStartDelegate + value;
                    tempDelegate = Interlocked.CompareExchange(ref subscribeHandler, tempVar, tickStartDelegate);
                } while (tempDelegate != tickStartDelegate);
            }
            remove
            {
                SubscribeVendorHandler tempDelegate = subscribeHandler;
                SubscribeVendorHandler tickStartDelegate;
                do
                {
                    tickStartDelegate = tempDelegate;
                    SubscribeVendorHandler tempVar = tickStartDelegate - value;
                    tempDelegate = Interlocked.CompareExchange(ref subscribeHandler, tempVar, tickStartDelegate);
                } while (tempDelegate != tickStartDelegate);
            }
        }

        /// <summary>
        /// Same lock-free add and remove as SubscribeRequested. Resubscribe with Unsubscribe calls
        /// this handler directly, while the other unsubscribe paths check it for null first.
        /// </summary>
        public event SubscribeVendorHandler UnsubscribeRequested
        {
            add
            {
                SubscribeVendorHandler tempDelegate = unsubscribeHandler;
                SubscribeVendorHandler tickStartDelegate;
                do
                {
                    tickStartDelegate = tempDelegate;
                    SubscribeVendorHandler tempVar = tickStartDelegate + value;
                    tempDelegate = Interlocked.CompareExchange(ref unsubscribeHandler, tempVar, tickStartDelegate);
                } while (tempDelegate != tickStartDelegate);
            }
            remove
            {
                SubscribeVendorHandler tempDelegate = unsubscribeHandler;
                SubscribeVendorHandler tickStartDelegate;
                do
                {
                    tickStartDelegate = tempDelegate;
                    SubscribeVendorHandler tempVar = tickStartDelegate - value;
                    tempDelegate = Interlocked.CompareExchange(ref unsubscribeHandler, tempVar, tickStartDelegate);
                } while (tempDelegate != tickStartDelegate);
            }
        }

        public string VendorName
        {
            get { return vendorName; }
            // The catalog is refreshed only when a data manager exists; otherwise the DataProvider
            // setter resolves it later using this name.
            set
            {
                vendorName = value;
                if (dataManager != null)
                {
                    vendorCatalog = dataManager.GetDataCache(vendorName);
                }
            }
        }

        public DataCache2 GetVendorCatalog()
        {
            return vendorCatalog;
        }

        /// <summary>
        /// Returns 1 when no catalog has been resolved yet or the catalog does not know the
        /// instrument.
        /// </summary>
        public int GetHistoryType(InstrumentDescription instrumentDescription)
        {
            IInstrument instrumentInfo = vendorCatalog?.Instruments.GetInstrument(instrumentDescription);

            return instrumentInfo == null
                ? 1
                : instrumentInfo.HistoryType;
        }

        /// <summary>
        /// Maps the numeric history type, including the fallback of 1, to subscription flags.
        /// </summary>
        public SubscriptionFlags GetHistoryCategory(InstrumentDescription instrumentDescription)
        {
            return TypeMappings.ToHistoryType(GetHistoryType(instrumentDescription));
        }

        /// <summary>
        /// When the catalog lacks the instrument, it falls back to GetHistoryType, which repeats
        /// the same lookup and so gives 1.
        /// </summary>
        public int GetDefaultChartHistoryType(InstrumentDescription instrumentDescription)
        {
            IInstrument instrumentInfo = vendorCatalog?.Instruments.GetInstrument(instrumentDescription);

            return instrumentInfo == null
                ? GetHistoryType(instrumentDescription)
                : instrumentInfo.DefaultChartHistoryType;
        }

        public int ServerTimeZone => serverTimeZoneOffset;

        /// <summary>
        /// Purges both series lists of the instrument's entry with the same period rule, the
        /// primary list first.
        /// </summary>
        public void PurgeItems(InstrumentDescription instrDescr, int period, bool isAllPeriod)
        {
            var qcc = GetOrCreateEntry(instrDescr);
            if (qcc == null)
            {
                return;
            }

            var l = qcc.SeriesCache.PrimaryQuotes;
            PurgeCashItems(l, period, isAllPeriod);
            l = qcc.SeriesCache.SecondaryQuotes;
            PurgeCashItems(l, period, isAllPeriod);
        }

        /// <summary>
        /// Clears series matching a period band and removes exported indicator series from the
        /// list. Period 1 selects item periods from 1 up to but excluding 1440, period 1440 selects
        /// 1440 and above, and period 0 selects 0 and below. Any other period matches nothing
        /// unless isAllPeriod is set. For example, with period 1440 a series of period 60 is kept.
        /// Exceptions are logged.
        /// </summary>
        public void PurgeCashItems(List<ChartHost> listCashItem, int period, bool isAllPeriod)
        {
            try
            {
                // Iterating over a copy lets matching items be removed from the original list
                // without skipping the item that would shift into the current index.
                List<ChartHost> temp = new List<ChartHost>();
                for (int i = 0; i < listCashItem.Count; i++)
                {
                    temp.Add(listCashItem[i]);
                }

                for (int i = 0; i < temp.Count; i++)
                {
                    var item = temp[i];
                    if (item != null)
                    {
                        bool isProcessed = false;
                        switch (period)
                        {
                            case 1:
                                if (item.Period >= 1 && item.Period < 1440)
                                {
                                    isProcessed = true;
                                }

                                break;
                            case 1440:
                                if (item.Period >= 1440)
                                {
                                    isProcessed = true;
                                }

                                break;
                            case 0:
                                if (item.Period <= 0)
                                {
                                    isProcessed = true;
                                }

                                break;
                        }

                        if (isProcessed || isAllPeriod)
                        {
                            // Every selected item is cleared, but only ExportedHistorySeries items
                            // are also disposed and taken out of the list.
                            item.Clear();
                            ExportedHistorySeries indicator = item as ExportedHistorySeries;
                            if (indicator != null)
                            {
                                indicator.Dispose();
                                listCashItem.Remove(indicator);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
        }

        /// <summary>
        /// Does nothing when no subscribe handler is attached. Otherwise it walks every entry and
        /// resets it through ResetInstrument, which looks the entry up again from the entry's
        /// instrument.
        /// </summary>
        public void ResubscribeAll()
        {
            if (subscribeHandler == null)
            {
                return;
            }

            foreach (var cmpGroup in containers.Values)
            {
                foreach (var container in cmpGroup.Values)
                {
                    InstrumentDescription instrumentDescription = container.Instrument;
                    ResetInstrument(instrumentDescription);
                }
            }
        }

        /// <summary>
        /// Sends one request per entry listing each service that still has listeners, through the
        /// handler chosen by subscribeType. A non-null customResubscribeList limits the work to the
        /// instruments it contains.
        /// </summary>
        public void Resubscribe(SubscribeKind subscribeType, List<InstrumentDescription> customResubscribeList)
        {
            if (subscribeHandler == null)
            {
                return;
            }

            // Entries are copied first, so the loop works on a snapshot even if other threads add
            // entries meanwhile.
            List<QuoteCacheEntry> temp = new List<QuoteCacheEntry>();
            foreach (var t1Vals in containers.Values)
            {
                foreach (var element in t1Vals.Values)
                {
                    temp.Add(element);
                }
            }

            for (int i = 0; i < temp.Count; i++)
            {
                try
                {
                    QuoteCacheEntry container = temp[i];
                    InstrumentDescription cacheInstrument = container.Instrument;
                    List<int> availableServices = container.GetServices();

                    if ((customResubscribeList != null) && !customResubscribeList.Contains(cacheInstrument))
                    {
                        continue;
                    }
                    List<SubscribeItem> subscribeMessagesList = new List<SubscribeItem>();

                    foreach (int service in availableServices)
                    {
                        if (container.CountListeners(service) > 0)
                        {
                            subscribeMessagesList.Add(new SubscribeItem(cacheInstrument, service));
                            // Resending a service with value 2 starts its book from empty, as the
                            // first subscription in SubscribeInternal does.
                            if (service == 2)
                            {
                                container.Details.ClearBooks();
                            }
                        }
                    }

                    if (subscribeMessagesList.Count == 0)
                    {
                        continue;
                    }

                    // Can't be subscribed while the data provider is not ready
                    if (!DataProvider.IsReady)
                    {
                        // Leaving the loop instead of skipping means no entry after this point is
                        // processed while the provider is not ready.
                        break;
                    }

                    switch (subscribeType)
                    {
                        case SubscribeKind.Unsubscribe:
                            unsubscribeHandler(this, new SubscriptionList(subscribeMessagesList));
                            break;
                        case SubscribeKind.Subscribe:
                        default:
                            subscribeHandler(this, new SubscriptionList(subscribeMessagesList));
                            break;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Get list of instruments that have subscriptions in cache
        /// </summary>
        public InstrumentDescription[] GetSubscribedInstruments()
        {
            // Collects the instrument of every entry currently in the map. Distinct merges entries
            // that share an instrument under different keys.
            List<QuoteCacheEntry> temp = new List<QuoteCacheEntry>();
            foreach (var t1Vals in containers.Values)
            {
                temp.AddRange(t1Vals.Values);
            }

            InstrumentDescription[] result = temp.Select(y => y.Instrument).Distinct().ToArray();

            return result;
        }

        /// <summary>
        /// Sends subscribe request if not subscribed
        /// </summary>
        /// <returns>'True' in case of message sent, 'False' otherwise</returns>
        private bool SendSubscribeIfNeeded(InstrumentDescription instrDescr, int service)
        {
            // Artificial message types are subscribed as service 1.
            if (QuoteMessage.IsArtificalType(service))
            {
                service = 1;
            }

            // Creates the entry if needed. A request can only go out for services 1 and 4, and
            // only while that service has no listeners. No listener is added here, so a later call
            // still finds the count at zero.
            QuoteCacheEntry container = GetOrCreateEntry(instrDescr);
            if (container == null)
            {
                return false;
            }

            bool result = false;
            switch (service)
            {
                case 1:
                case 4:
                    result = container.CountListeners(service) == 0;
                    break;
            }

            if (result)
            {
                // The return value reports that a request was built, even when no handler is
                // attached to receive it.
                subscribeHandler?.Invoke(this, new SubscriptionList(new SubscribeItem(instrDescr, service)));
            }

            return result;
        }

        /// <summary>
        /// Subscribes listener on quote event
        /// </summary>
        private void SubscribeInternal(InstrumentDescription instrDescr, int service, IQuoteListener listener, SubscriptionSource source = SubscriptionSource.Default)
        {
            QuoteCacheEntry container = GetOrCreateEntry(instrDescr, source);
            if (container == null)
            {
                return;
            }

            // The count is taken before AddListener, so only the first listener of a service
            // triggers a request; duplicates see a non-zero count.
            bool isSubscribeNeed =
                (listener == null ? container.CountAllListeners(service)
                : container.CountListeners(service)) == 0;

            // The book of service 2 is cleared before the first subscription, so no stale levels
            // remain from an earlier subscription.
            if (isSubscribeNeed && service == 2)
            {
                container.Details.ClearBooks();
            }

            if (listener != null)
            {
                container.AddListener(listener, service, false);
            }

            if (isSubscribeNeed)
            {
                InstrumentDescription sendDescr = instrDescr;
                // A continuous instrument with a match in the portfolio store is subscribed
                // through that instrument instead. The listener stays on the continuous entry, and
                // ForwardToContinuous copies quotes to it.
                if (instrDescr.IsContiniouse)
                {
                    var instr = DataProvider.PortfolioStore.FindInstrument(instrDescr.GetCorrectTradableId(), instrDescr.RouteId);
                    if (instr != null)
                    {
                        SubscribeInternal(instr.InstrumentDescription, service, null);
                        return;
                    }
                }

                // Portfolio instruments are not requested from the vendor; their entry only gains
                // the listener.
                if (instrDescr.InstrumentType == InstrumentTypeEnum.PORTFOLIO)
                {
                    return;
                }

                subscribeHandler?.Invoke(this, new SubscriptionList(new SubscribeItem(sendDescr, service, source)));
            }
            else
            {
                try
                {
                    // Replays the current state to a listener joining a subscription already under
                    // way, so it need not wait for the next tick.
                    if (service == 1 && listener != null)
                    {
                        IInstrument instrumnetInfo;
                        if (DataProvider.PortfolioSummary.IsPortfolioInstrument(instrDescr))
                        {
                            instrumnetInfo = DataProvider.PortfolioStore.GetInstrument(instrDescr);
                        }
                        else
                        {
                            instrumnetInfo = vendorCatalog.Instruments.GetInstrument(instrDescr);
                        }

                        if (instrumnetInfo == null)
                        {
                            return;
                        }

                        // The DataSource source replays the calculator's values instead of the
                        // instrument's own last quote and day bars.
                        if (source == SubscriptionSource.DataSource)
                        {
                            listener.newQuote(instrumnetInfo.DataSourceCalculator.GetLastQuote1Message());
                            foreach (InstrumentDayBarMessage mssgDy in instrumnetInfo.DataSourceCalculator.GetDayBarMessages())
                            {
                                listener.newQuote(mssgDy);
                            }
                        }
                        else
                        {
                            Quote1Message msg =
                                instrumnetInfo.GetLastQuote(QuoteValid.Last);
                            if (msg != null)
                            {
                                listener.newQuote(msg);
                            }
                            foreach (InstrumentDayBarMessage mssgDy in instrumnetInfo.InstrumentDayInfo.BuildDayBars())
                            {
                                listener.newQuote(mssgDy);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes the listener and sends an unsubscribe request when the service has no listeners
        /// left. A listener that was not registered ends the call without any request, so repeated
        /// removals cannot unsubscribe others. Continuous and portfolio instruments are handled as
        /// in SubscribeInternal.
        /// </summary>
        private void UnsubscribeInternal(InstrumentDescription instrDescr, int service, IQuoteListener listener, SubscriptionSource source = SubscriptionSource.Default)
        {
            QuoteCacheEntry container = GetOrCreateEntry(instrDescr, source);
            if (listener != null)
            {
                if (!container.RemoveListener(listener, service))
                {
                    return;
                }
            }

            if (container.CountListeners(service) == 0)
            {
                if (instrDescr.IsContiniouse)
                {
                    var instr = DataProvider.PortfolioStore.FindInstrument(instrDescr.GetCorrectTradableId(), instrDescr.RouteId);
                    if (instr != null)
                    {
                        // Passing a null listener skips the removal step, so the redirect only
                        // checks the found instrument's count and unsubscribes it when that count
                        // is zero.
                        UnsubscribeInternal(instr.InstrumentDescription, service, null);
                        return;
                    }
                }

                if (instrDescr.InstrumentType == InstrumentTypeEnum.PORTFOLIO)
                {
                    return;
                }

                unsubscribeHandler?.Invoke(this, new SubscriptionList(new SubscribeItem(instrDescr, service, source)));
            }
        }

        /// <summary>
        /// Splits the flags into single types and reports false as soon as one of them has a
        /// listener. It creates the entry when absent.
        /// </summary>
        internal bool IsUnsubscribed(InstrumentDescription instrDescr, SubscriptionFlags service)
        {
            if (instrDescr == null)
            {
                return false;
            }

            Enum[] subscribeTypes = TypeMappings.IterateFlags((ListenerFlags2)service).ToArray();
            QuoteCacheEntry info = GetOrCreateEntry(instrDescr);
            foreach (Enum iType in subscribeTypes)
            {
                SubscriptionFlags curType = (SubscriptionFlags)iType;
                if (info.CountListeners((int)curType) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when one of the flags in service has a listener for the instrument; a null
        /// instrument is not subscribed.
        /// </summary>
        public bool IsSubscribed(InstrumentDescription instrDescr, SubscriptionFlags service)
        {
            return instrDescr != null && !IsUnsubscribed(instrDescr, service);
        }

        /// <summary>
        /// Messages whose tradable id has no entries are dropped without logging, while a known
        /// tradable id with an unknown route is logged. Instruments are updated before dispatch, so
        /// the message carries its session period when series and listeners see it. Series
        /// listeners collected for the message type receive it first, then the entry's sorted
        /// listeners.
        /// </summary>
        protected override void OnProcess(QuoteMessage message)
        {
            QuoteMessage quoteMessage = message;
            if (!containers.TryGetValue(quoteMessage.TradableId, out var tradableContainers))
            {
                return;
            }

            if (!tradableContainers.TryGetValue(quoteMessage.QuoteRouteId, out var container))
            {
                Utils.Log("QuoteCache", $"Subscriber not found (2). TradableID: {quoteMessage.TradableId} RouteID: {quoteMessage.QuoteRouteId}",
                    QuoteField2.Journal);
                return;
            }

            // Runs only after both keys are found, so portfolio instruments get no updates from
            // messages that have no cache entry.
            SessionPeriod sessionPeriod = UpdateInstruments(message);
            if (container == null)
            {
                return;
            }

            List<IQuoteListener> listeners = new List<IQuoteListener>();
            switch (quoteMessage.Type)
            {
                case 1:
                    // Type 1 stores the last quote before the series see it, so a series reading
                    // LastQuote1 during the update sees the new message.
                    container.LastQuote1 = (Quote1Message)quoteMessage;
                    container.SeriesCache.CollectQuotes(1, listeners, sessionPeriod);
                    break;
                case 4:
                    // Type 4 is collected for the series before LastQuote3 is replaced, the
                    // reverse order of type 1.
                    container.SeriesCache.CollectQuotes(4, listeners, sessionPeriod);
                    container.LastQuote3 = (Quote3Message)quoteMessage;
                    break;
                case 2:
                    // Type 2 goes only to the entry's book here; UpdateInstruments also skips this
                    // type.
                    listeners.Add(container.Details);
                    break;
                case 32:
                    // Type 32 feeds the series of both type 1 and type 4 without changing either
                    // stored last message.
                    container.SeriesCache.CollectQuotes(1, listeners, sessionPeriod);
                    container.SeriesCache.CollectQuotes(4, listeners, sessionPeriod);
                    break;
                // Types 3 and 16, like any type not listed, reach no series listeners here;
                // NotifyListeners still delivers them.
                case 3:
                case 16:
                    break;
            }

            foreach (var listener in listeners)
            {
                try
                {
                    listener.newQuote(quoteMessage);
                }
                catch (Exception exc)
                {
                    // A failing series listener is logged and the rest still receive the message.
                    Utils.Log("QuoteCache::OnProcess. Listener {0}, Message: {1}", listener, exc.Message);
                }
            }

            NotifyListeners(quoteMessage, container);
        }

        /// <summary>
        /// Finds every portfolio instrument on a trading route mapped to the message's quote route
        /// and feeds the message to each, except type 2. It then passes the message to related
        /// continuous instruments. The first instrument found supplies the session period, which is
        /// written onto the message and returned. It returns null without touching the message when
        /// no instrument is found.
        /// </summary>
        private SessionPeriod UpdateInstruments(QuoteMessage msg)
        {
            List<IInstrument> instruments = new List<IInstrument>();

            // One quote route can map to several trading routes; a route without a matching
            // instrument adds null, which the later steps skip.
            DataProvider.OrdersStore.GetRouteIdsForQuoteRoute(msg.QuoteRouteId)
                .ForEach(r => instruments.Add(DataProvider.PortfolioStore.FindInstrument(msg.TradableId, r)));

            foreach (var instr in instruments)
            {
                if (instr != null && msg.Type != 2)
                {
                    instr.newQuote(msg);
                }
            }

            foreach (var instr in DataProvider.PortfolioStore.GetRelatedContiniousInstruments(msg.TradableId, msg.QuoteRouteId))
            {
                instr?.NewDataSourceQuote(msg);
            }

            var mainInstrument = instruments.FirstOrDefault(x => x != null);
            if (mainInstrument == null)
            {
                return null;
            }

            // The current session period is the default. Types 1 and 4 replace it with the period
            // at the message time.
            var sessionPeriod = mainInstrument.Session.CurrentSessionPeriod;
            if (msg.Type == 1
                    || msg.Type == 4)
            {
                // Times in year 1000 or earlier, such as default(DateTime) with year 1, keep the
                // current session period.
                if (msg.cTime.Year > 1000)
                {
                    sessionPeriod = mainInstrument.Session.FindSessionPeriod(msg.cTime);
                }
            }

            // The session flag is left as it was while offset mode is locked, but SessionPeriod
            // below is still assigned.
            if (sessionPeriod != null && !Utils.IsOffsetModeLocked)
            {
                msg.SessionFlag = sessionPeriod.MainType;
            }

            msg.SessionPeriod = sessionPeriod;

            ForwardToContinuous(mainInstrument, msg);

            return sessionPeriod;
        }

        /// <summary>
        /// Copies a message to the continuous entry keyed by "-" plus the instrument's tradable id;
        /// for tradable id ABC that key is -ABC. The copy goes out only when that key has an entry
        /// on the same quote route and the instrument has a continuous contract. The clone is
        /// re-queued and reaches OnProcess later under the continuous key.
        /// </summary>
        private void ForwardToContinuous(IInstrument instrument, QuoteMessage msg)
        {
            string tradableId = "-" + instrument.TradableId;
            if (!containers.TryGetValue(tradableId, out var tradableContainers))
            {
                return;
            }

            if (!tradableContainers.TryGetValue(msg.QuoteRouteId, out var container))
            {
                return;
            }

            if (instrument.HaveContiniousContract)
            {
                // Cloning keeps the original message's tradable id unchanged for the listeners
                // still to receive it in OnProcess.
                var _msg = msg.GetClone();
                _msg.TradableId = tradableId;
                Push(_msg);
            }
        }

        /// <summary>
        /// Handles the message at once on the caller's thread, bypassing the queue that newMessage
        /// uses.
        /// </summary>
        public void ProcessQuote(QuoteMessage msg)
        {
            OnProcess(msg);
        }

        /// <summary>
        /// Delivers the message to the entry's listeners registered for its type, in the order
        /// GetSortedListeners returns. Listeners that are already disposed are ignored silently;
        /// other exceptions are logged and delivery continues.
        /// </summary>
        private void NotifyListeners(QuoteMessage quoteMsg, QuoteCacheEntry listenersContainer)
        {
            foreach (IQuoteListener listener in listenersContainer.GetSortedListeners(quoteMsg.Type))
            {
                try
                {
                    listener.newQuote(quoteMsg);
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception exc)
                {
                    Utils.LogException(exc);
                }
            }
        }

        /// <summary>
        /// The cast throws for any message that is not a QuoteMessage; valid messages are queued
        /// and processed later in OnProcess.
        /// </summary>
        public void newMessage(object sender, Message message)
        {
            Push((QuoteMessage)message);
        }

        /// <summary>
        /// Run static history load
        /// </summary>
        public ChartHost ReloadIndicator(InstrumentDescription instrDescr, int period, int maxx, EventHandler callBack, HistoryRequest historyParams)
        {
            // Uses the request's options with the period replaced. A null series from the indexer
            // skips the reload and is returned as null.
            ChartHost analyzer = this[instrDescr, historyParams.Options.CopyWith(period)];
            analyzer?.Reload(maxx, callBack, true, historyParams);
            return analyzer;
        }

        /// <summary>
        /// The direct cast throws if the registered item is not an ErrorReporter.
        /// </summary>
        public ErrorReporter GetIndicatorModule(string name)
        {
            return (ErrorReporter)IndicatorModules.GetItem(name);
        }

        public ErrorReporter GetIndicatorModule(string name, ProjectType projType)
        {
            return (ErrorReporter)IndicatorModules.GetItem(name, projType);
        }

        /// <summary>
        /// if (symbol == null) -> not add
        /// </summary>
        public IScriptItem ReplaceIndicator(IScriptItem indicator, InstrumentDescription symbol, TimeFrameInfo tfInfo,
            bool offline, bool refreshInNewThread)
        {
            if (indicator.Parent != null && ReferenceEquals(indicator.Parent.Quotes, this))
            {
                if (indicator.InstrumentDescription.Equals(symbol) 
                        && TimeFrameInfo.AreEqual(indicator.TimeFrameInfo, tfInfo))
                {
                    if (!(indicator.Parent is ExportedHistorySeries) || !indicator.RecalculateRange)
                    {
                        return indicator;
                    }
                }
            }

            RemoveIndicator(indicator, false);
            if (symbol != null)
            {
                indicator.InstrumentDescription = symbol;
                indicator.TimeFrameInfo = tfInfo;
                return AddIndicator(indicator, offline, refreshInNewThread);
            }

            return null;
        }

        /// <summary>
        /// Builds a fresh instance from the registered module, found by module name for script
        /// indicators and by indicator name otherwise. The old indicator is removed without
        /// disposal. Without addtoQuoteCache the new instance is attached to the old parent, or
        /// left unattached when there was none. With it, the new instance goes through
        /// AddIndicator.
        /// </summary>
        public IScriptItem RecreateIndicator(IScriptItem indicator, InstrumentDescription instrDescr, int period, int historyType,
            bool offline, bool refreshInNewThread, bool addtoQuoteCache)
        {
            if (instrDescr == null)
            {
                return null;
            }

            IScriptItem instance = null;
            if (indicator is ScriptIndicator info)
            {
                instance = (IScriptItem)GetIndicatorModule(info.ModuleName);
            }
            instance = instance ?? (IScriptItem)GetIndicatorModule(indicator.Name);

            if (instance == null)
            {
                return null;
            }

            // The parent is read before removal, because RemoveIndicator detaches the indicator
            // from it.
            ChartHost buffer = indicator?.Parent;
            RemoveIndicator(indicator, false);
            instance.InstrumentDescription = instrDescr;
            // The period and history type are replaced, while the old indicator's other time-frame
            // settings are kept.
            instance.TimeFrameInfo = indicator?.TimeFrameInfo?.CopyWith(period, GetHistoryType(instrDescr));

            if (!addtoQuoteCache && buffer != null)
            {
                buffer.AddIndicator(instance);
                instance?.Refresh(refreshInNewThread);
            }

            if (!addtoQuoteCache)
            {
                return instance;
            }

            return AddIndicator(instance, offline, refreshInNewThread);
        }

        /// <summary>
        /// Known instruments get their series from the registry with no subscription. Others first
        /// send a subscription when needed, using the indicator's history type as the service, so
        /// only 1 and 4 can send one. The method returns what the series' AddIndicator returns, or
        /// null when no series was found.
        /// </summary>
        public IScriptItem AddIndicator(IScriptItem indicator, bool offline, bool refreshInNewThread)
        {
            ChartHost buffer = null;

            if (cashItemStore.IsKnownInstrument(indicator.InstrumentDescription))
            {
                buffer = cashItemStore.GetOrCreateSeries(indicator.InstrumentDescription, indicator.TimeFrameInfo);
            }
            else
            {
                SendSubscribeIfNeeded(indicator.InstrumentDescription, indicator.HistoryType);
                // GetOrCreateEntry returns null only for a null instrument, so the indicator must
                // carry an instrument here.
                buffer = GetOrCreateEntry(indicator.InstrumentDescription).SeriesCache.GetOrCreateQuote(indicator.InstrumentDescription, indicator.TimeFrameInfo);
            }
            indicator = buffer?.AddIndicator(indicator);
            indicator?.Refresh(refreshInNewThread);

            return indicator;
        }

        /// <summary>
        /// Returns whatever the parent gives back after removal, and null when the indicator has no
        /// parent.
        /// </summary>
        public IScriptItem RemoveIndicator(IScriptItem indicator, bool dispose)
        {
            if (indicator == null)
            {
                return null;
            }

            ChartHost buffer = indicator.Parent;
            if (buffer != null)
            {
                indicator = buffer.RemoveIndicator(indicator, dispose);

                return indicator;
            }

            return null;
        }

        /// <summary>
        /// Subscribe listener on quote event
        /// </summary>
        public void SubscribeListener(InstrumentDescription instrDescr, IQuoteListener listener, SubscriptionFlags flag, SubscriptionSource source = SubscriptionSource.Default)
        {
            EnqueueCommands(instrDescr, listener, flag, source, SubscribeInternal);
        }

        /// <summary>
        /// Unsubscribe listener from quote event
        /// </summary>
        public void UnsubscribeListener(InstrumentDescription instrDescr, IQuoteListener listener, SubscriptionFlags flag, SubscriptionSource source = SubscriptionSource.Default)
        {
            EnqueueCommands(instrDescr, listener, flag, source, UnsubscribeInternal);
        }

        /// <summary>
        /// Splits the flags into single types and queues a command for each, in flag order, so each
        /// service is counted and subscribed separately. It then asks the portfolio summary to load
        /// the instrument's additional info when needed.
        /// </summary>
        private void EnqueueCommands(InstrumentDescription instrDescr, IQuoteListener listener
                    , SubscriptionFlags flag, SubscriptionSource source, InstrumentResubscribeHandler commandDelegate)
        {
            foreach (ListenerFlags2 subscribeType in TypeMappings.IterateFlags((ListenerFlags2)flag))
            {
                InstrumentCommandInvoker command = new InstrumentCommandInvoker(instrDescr, subscribeType, listener, source, commandDelegate);
                subscriptionQueue.Push(command);
            }

            var instrAdditionalInfo = DataProvider?.PortfolioSummary.GetInstrumentAdditionalInfo(instrDescr);
            instrAdditionalInfo?.LoadIfNeed();
        }

        /// <summary>
        /// Set important context
        /// </summary>
        public TradingDataManager DataProvider
        {
            get { return dataManager; }
            // The value must be non-null because GetDataCache is called on it. Assigning it
            // resolves the catalog for the current vendor name, whatever order VendorName and
            // DataProvider are set in.
            set
            {
                dataManager = value;
                vendorCatalog = dataManager.GetDataCache(vendorName);
            }
        }

        /// <summary>
        /// Acts only when the old tradable id has entries and one of them sits on the demo route or
        /// the real route. That entry's instrument is renamed, and every series in both of its
        /// lists is cleared, with exported series disposed and removed.
        /// </summary>
        public void RenameInstrument(string oldName, string newName)
        {
            if (!containers.TryGetValue(oldName, out var oldNameContainer))
            {
                return;
            }
            // Only these two route ids are checked; entries on any other route are left untouched.
            const int demoRouteId = -10;
            const int realRouteId = -1000;
            int routeId;
            QuoteCacheEntry container;
            // The demo route is tried first, so when both exist only the demo entry is renamed.
            if (!oldNameContainer.TryRemove(demoRouteId, out container))
            {
                if (!oldNameContainer.TryRemove(realRouteId, out container))
                {
                    return;
                }
                routeId = realRouteId;
            }
            else
            {
                routeId = demoRouteId;
            }

            oldNameContainer[routeId] = container;
            // The result of ChangeName is stored back, so the entry keeps the returned instrument
            // from here on.
            container.Instrument = container.Instrument.ChangeName(newName);


            // With isAllPeriod set, the 1440 band does not limit the purge: every series of the
            // entry is cleared.
            PurgeCashItems(container.SeriesCache.PrimaryQuotes, 1440, true);
            PurgeCashItems(container.SeriesCache.SecondaryQuotes, 1440, true);
        }
    }
}
