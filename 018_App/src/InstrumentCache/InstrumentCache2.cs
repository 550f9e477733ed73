/*
 * Looks up instruments on demand for a parent instrument cache and turns query results into GAIB
 * objects, including option strike instruments built from strike settings. Single lookups by name,
 * tradable id or instrument id go through TryBeginRequest and SetRequestResult. These record one
 * settled true/false result per key, and concurrent callers for the same key wait on that key's
 * flag monitor until the first caller finishes. Query objects are passed to dataCache.uxy or
 * dataCache.uxz, their result fields are read back afterwards, and returned instrument messages
 * are fed to dataCache.newMessage. Filter results, per-asset instrument lists and per-contract
 * strike sets are kept in three caches, which ClearCaches empties along with the settled request
 * entries.
 */
namespace InstrumentCache
{
    using bq;
    using Trading.Orders;
    using hr;
    using hv;
    using App.Trading.MultiInstruments;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LorbeVik.Cache.Instruments;
    using ae;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;

    /// <summary>
    /// Works alongside the parent cache of the same name: it issues the queries, builds instruments
    /// into the shared data cache and then searches or asks the parent for the finished objects.
    /// </summary>
    internal class InstrumentCache2
    {
        private readonly DataCache2 dataCache;
        private readonly global::App.Trading.MultiInstruments.InstrumentCache2 parent;
        /// <summary>
        /// Keyed by instrument name; each flag holds the outcome of the one request made for that
        /// key and doubles as the monitor that concurrent callers for the key wait on.
        /// </summary>
        private readonly Dictionary<string, OptionalFlag> nameRequests = new Dictionary<string, OptionalFlag>();
        /// <summary>
        /// Keyed by the decimal text of a tradable id, as built in RequestInstrumentByTradableId.
        /// </summary>
        private readonly Dictionary<string, OptionalFlag> tradableIdRequests = new Dictionary<string, OptionalFlag>();
        /// <summary>
        /// Keyed by instrument id for complex-instrument requests, which include underlier requests
        /// from GetInstrumentForDescription.
        /// </summary>
        private readonly Dictionary<string, OptionalFlag> complexRequests = new Dictionary<string, OptionalFlag>();
        /// <summary>
        /// Maps a key from BuildFilterKey to a query result in insertion order, so RemoveAt(0) in
        /// CacheFilterResult drops the oldest entry first.
        /// </summary>
        private readonly OrderedDictionary filterCache = new OrderedDictionary();
        /// <summary>
        /// Serializes the batch requests in RequestInstrumentsByTradableIds and
        /// SendInstrumentIdsRequest against each other.
        /// </summary>
        private readonly object requestLock = new object();
        /// <summary>
        /// Instrument id, then contract id, to the strike set loaded by LoadStrikeInstruments;
        /// GenerateStrikeInstruments reads it to expand a placeholder option into real strikes.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<long, StrikeSet>> strikeCache = new ConcurrentDictionary<string, ConcurrentDictionary<long, StrikeSet>>();
        /// <summary>
        /// Asset name to the instrument list built for it, in insertion order so eviction removes
        /// the oldest asset.
        /// </summary>
        private readonly OrderedDictionary assetCache = new OrderedDictionary();
        private const int MaxAssetCacheSize = 500;

        public InstrumentCache2(DataCache2 dataCache, global::App.Trading.MultiInstruments.InstrumentCache2 parent)
        {
            this.dataCache = dataCache;
            this.parent = parent;
        }

        /// <summary>
        /// Only settled request entries are dropped, so a flag whose request is still running stays
        /// in place and its owner's SetRequestResult can still release the callers waiting on it.
        /// </summary>
        internal void ClearCaches()
        {
            ClearSettledRequests(this.nameRequests);
            ClearSettledRequests(this.tradableIdRequests);
            ClearSettledRequests(this.complexRequests);
            this.filterCache.Clear();
            this.assetCache.Clear();
            this.strikeCache.Clear();
        }

        /// <summary>
        /// Removes every entry whose flag has a value and keeps the ones still in flight.
        /// </summary>
        private static void ClearSettledRequests(Dictionary<string, OptionalFlag> dictionary)
        {
            lock (dictionary)
            {
                // The keys are copied with ToList first because removing from a Dictionary while
                // enumerating it throws.
                foreach (string key in dictionary.Where(p => p.Value.Flag.HasValue).Select(p => p.Key).ToList())
                {
                    dictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// Called from the finally block of a request after TryBeginRequest returned null to that
        /// same thread, so the thread still holds the flag's monitor. Storing the value before
        /// Monitor.Exit lets a waiter that wakes inside TryBeginRequest see the settled result and
        /// return it instead of repeating the request.
        /// </summary>
        private void SetRequestResult(string key, LookupKind requestBy, bool result)
        {
            Dictionary<string, OptionalFlag> dictionary = this.GetRequestDictionary(requestBy);
            OptionalFlag flag;
            bool? previous;
            lock (dictionary)
            {
                // If the entry is missing, a settled flag is created directly. There is no monitor
                // to release in that case, so the method returns early.
                if (!dictionary.TryGetValue(key, out flag))
                {
                    dictionary[key] = flag = new OptionalFlag(result);
                    return;
                }
                previous = flag.Flag;
                flag.Flag = new bool?(result);
            }
            // Monitor.Exit is called only when the flag had no value before, which is the case in
            // which this thread entered it. Any exception from Exit, such as the one raised when
            // the calling thread does not own the lock, is swallowed.
            if (!previous.HasValue)
            {
                try
                {
                    Monitor.Exit(flag);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns null for an empty name. Otherwise a request for the name is made once per key,
        /// and the parent's list is then searched for an exact DisplayName match whether or not the
        /// request returned anything.
        /// </summary>
        public GAIB FindInstrumentByName(string instrumentName, bool useDisplayName = false)
        {
            if (string.IsNullOrEmpty(instrumentName))
            {
                return null;
            }
            InstrumentMessage message = this.RequestInstrumentByName(instrumentName, useDisplayName);
            if (message != null)
            {
                this.dataCache.newMessage(dataCache, message);
            }
            // The search compares DisplayName to instrumentName in every case, including when
            // useDisplayName is false.
            return this.parent.GetInstrumentListByType().FirstOrDefault<GAIB>(item => item.DisplayName == instrumentName);
        }

        /// <summary>
        /// A tradableID of -1 returns null without any request. A match must agree on both the
        /// string form of the tradable id and the route id.
        /// </summary>
        public GAIB FindInstrumentByTradableId(long tradableID, int routeID)
        {
            if (((tradableID == -1)) == true)
            {
                return null;
            }
            this.RequestInstrumentByTradableId(tradableID);
            return this.parent.GetInstrumentListByType().FirstOrDefault<GAIB>(item => ((item.TradableId == tradableID.ToString()) && (item.RouteId == routeID)));
        }

        /// <summary>
        /// A non-null value from TryBeginRequest means the name has already been requested,
        /// successfully or not, so null is returned without querying again until ClearCaches
        /// removes the settled entry.
        /// </summary>
        private InstrumentMessage RequestInstrumentByName(string instrumentName, bool useDisplayName)
        {
            if (this.TryBeginRequest(instrumentName, LookupKind.INSTRUMENT) != null)
                return null;

            InstrumentMessage m = null;
            try
            {
                // This early return still runs the finally block, so the name is recorded as a
                // failed lookup and is not retried while NonFixedList is false.
                if (!parent.NonFixedList)
                    return null;
                InstrumentQuery instrumentQuery = new InstrumentQuery();
                instrumentQuery.azon = instrumentName;
                instrumentQuery.azoo = useDisplayName;
                this.dataCache.uxy(instrumentQuery);
                m = instrumentQuery.azpf as InstrumentMessage;
            }
            finally
            {
                SetRequestResult(instrumentName, LookupKind.INSTRUMENT, m != null);
            }
            return m;
        }

        /// <summary>
        /// The id is turned into the key text, for example 42 becomes "42". It is requested at most
        /// once until ClearCaches, and a found message is pushed into the data cache.
        /// </summary>
        internal void RequestInstrumentByTradableId(long tradableID)
        {
            string key = $"{tradableID}";
            Nullable<bool> loaded = this.TryBeginRequest(key, LookupKind.INSTRUMENT_ID);
            if (loaded != null)
                return;

            InstrumentMessage m = null;
            try
            {
                if (!parent.NonFixedList)
                    return;
                InstrumentQuery instrumentQuery = new InstrumentQuery();
                instrumentQuery.azop = (tradableID);
                this.dataCache.uxy(instrumentQuery);
                m = instrumentQuery.azpf as InstrumentMessage;
                if (m != null)
                {
                    dataCache.newMessage(dataCache, m);
                }
            }
            finally
            {
                this.SetRequestResult(key, LookupKind.INSTRUMENT_ID, (m != null));
            }
        }

        /// <summary>
        /// Sends the whole id list in one TradableIdsRequest under requestLock, passing the
        /// cancellation token with it. Only the last id in the list is then also requested singly
        /// through the per-key path.
        /// </summary>
        internal void RequestInstrumentsByTradableIds(List<string> tradableIDs, CancellationToken token)
        {
            if (!this.parent.NonFixedList)
                return;
            lock (this.requestLock)
            {
                try
                {
                    TradableIdsRequest tradableIdsRequest = new TradableIdsRequest();
                    tradableIdsRequest.azox = (tradableIDs);
                    tradableIdsRequest.azoy = (token);
                    this.dataCache.uxy(tradableIdsRequest);
                    string key = tradableIDs.LastOrDefault<string>();
                    long result;
                    // The last id is used only when it parses as a long. An empty list gives a
                    // null key and skips this step.
                    if ((key != null) && long.TryParse(key, out result))
                    {
                        this.RequestInstrumentByTradableId(result);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sends the instrument ids as one InstrumentIdsRequest under requestLock. Nothing is read
        /// back, and exceptions are discarded.
        /// </summary>
        internal void SendInstrumentIdsRequest(List<string> instrumentIDs)
        {
            if (!this.parent.NonFixedList)
                return;
            lock (this.requestLock)
            {
                try
                {
                    InstrumentIdsRequest instrumentIdsRequest = new InstrumentIdsRequest();
                    instrumentIdsRequest.azov = (instrumentIDs);
                    this.dataCache.uxy(instrumentIdsRequest);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Loads the underlier first, but only when the description names one and the data cache
        /// has no instrument with that id. It then loads the described instrument and asks the
        /// parent for the matching cached instance.
        /// </summary>
        internal GAIB GetInstrumentForDescription(InstrumentDescription instrumentDescription)
        {
            string underlierInstrumentID = instrumentDescription.UnderlierInstrumentID;
            if (!string.IsNullOrEmpty(underlierInstrumentID) && (this.dataCache.Instruments.GetInstrumentsByInstrumentId(underlierInstrumentID).Count == 0))
            {
                // Route -1 is passed so that RequestComplexInstrument skips its route check for
                // the underlier.
                this.RequestComplexInstrument(underlierInstrumentID, -1);
            }
            this.RequestComplexInstrument(instrumentDescription.InstrumentId, instrumentDescription.RouteId);
            return this.parent.FindCachedInstrument(instrumentDescription);
        }

        internal InstrumentMessage GetInstrumentMessage(string instrumentID, int routeID)
        {
            return this.RequestComplexInstrument(instrumentID, routeID);
        }

        /// <summary>
        /// Shares the per-key protocol with the other single lookups, keyed by instrument id in
        /// complexRequests. A repeat call for an already settled id returns null even if the first
        /// call found the instrument.
        /// </summary>
        private InstrumentMessage RequestComplexInstrument(string instrumentID, int routeID)
        {
            if (this.TryBeginRequest(instrumentID, LookupKind.COMPLEX_INSTRUMENT) != null)
                return null;

            InstrumentMessage m = null;
            try
            {
                if (!parent.NonFixedList)
                    return null;
                // A route id the data cache cannot resolve ends the request, unless the id is -1.
                // Because the finally block still runs, the instrument id is recorded as failed.
                if ((this.dataCache.axlp.GwoB(routeID) == null) && (routeID != -1))
                {
                    return null;
                }
                InstrumentQuery instrumentQuery = new InstrumentQuery();
                instrumentQuery.azoq = (instrumentID);
                this.dataCache.uxy(instrumentQuery);
                m = instrumentQuery.azpf as InstrumentMessage;
                if (m != null)
                {
                    dataCache.newMessage(dataCache, m);
                }
            }
            finally
            {
                SetRequestResult(instrumentID, LookupKind.COMPLEX_INSTRUMENT, (m != null));
            }
            return m;
        }

        /// <summary>
        /// Each LookupKind has its own dictionary. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Dictionary<string, OptionalFlag> GetRequestDictionary(LookupKind requestBy)
        {
            switch (requestBy)
            {
                case LookupKind.INSTRUMENT:
                    return this.nameRequests;

                case LookupKind.COMPLEX_INSTRUMENT:
                    return this.complexRequests;

                case LookupKind.INSTRUMENT_ID:
                    return this.tradableIdRequests;
            }
            throw new ArgumentOutOfRangeException(nameof(requestBy));
        }

        /// <summary>
        /// Returns the settled result when one exists. Otherwise it returns null while holding the
        /// flag's monitor, which makes the caller the owner of the request; that caller must then
        /// call SetRequestResult on the same thread.
        /// </summary>
        private bool? TryBeginRequest(string key, LookupKind requestBy)
        {
            Dictionary<string, OptionalFlag> dictionary = this.GetRequestDictionary(requestBy);
            OptionalFlag flag;
            lock (dictionary)
            {
                if (!dictionary.TryGetValue(key, out flag))
                {
                    // The new flag is created and added under the dictionary lock, so two threads
                    // racing on the same new key share one flag object.
                    dictionary[key] = flag = new OptionalFlag();
                }
                else if (flag.Flag.HasValue)
                {
                    return flag.Flag;
                }
            }
            // Monitor.Enter happens outside the dictionary lock. It blocks while another thread
            // owns the request for this key, without stopping lookups for other keys.
            Monitor.Enter(flag);
            // If the flag became settled while this thread waited, the monitor is released at once
            // and the stored result is returned. A null result leaves this thread holding the
            // monitor as the new owner.
            if (flag.Flag.HasValue)
            {
                Monitor.Exit(flag);
            }
            return flag.Flag;
        }

        /// <summary>
        /// Joins the filter parts with colons. A null delivery becomes a single space, and null
        /// exchanges become an empty last segment. For example, name "AB", lookup mode false and
        /// delivery 3 give a key starting "AB:False:3:".
        /// </summary>
        private static string BuildFilterKey(string filterName, bool OptionMasterLookupMode, byte? delivery, List<InstrumentTypeEnum> instrumentTypes, List<string> exchanges)
        {
            return (filterName + ":" + OptionMasterLookupMode + ":" + (delivery.HasValue ? delivery.Value.ToString() : " ") + ":" + Utils.abgo<InstrumentTypeEnum>(instrumentTypes) + ":" + (exchanges != null ? Utils.abgo<string>(exchanges).ToString() : ""));
        }

        /// <summary>
        /// Returns false and caches nothing when either the result or the filter name is null.
        /// Otherwise it first requests every exchange the result mentions and then stores the
        /// result.
        /// </summary>
        private bool CacheFilterResult(InstrumentQueryResult value, string filterName, List<string> exchanges, List<InstrumentTypeEnum> instrumentTypes, bool OptionMasterLookupMode, byte? delivery)
        {
            if ((value == null) || (filterName == null))
            {
                return false;
            }
            this.RegisterExchanges(value);
            // Assigning to a key that already exists replaces the value in place in the
            // OrderedDictionary, so that entry keeps its original position in the eviction order.
            this.filterCache[BuildFilterKey(filterName, OptionMasterLookupMode, delivery, instrumentTypes, exchanges)] = value;
            // Entries are trimmed from the oldest end until at most 400 remain.
            while (this.filterCache.Count > 400)
            {
                this.filterCache.RemoveAt(0);
            }
            return true;
        }

        private void RegisterExchanges(InstrumentQueryResult value)
        {
            // Each distinct trading exchange value (afij) among the result's records is requested
            // once through RequestExchange.
            value.afic.Select<InstrumentRecord, string>(info => info.afij).Distinct<string>().ToList<string>().ForEach(new Action<string>(this.RequestExchange));
        }

        /// <summary>
        /// Создает экземпляр GAIB, который содержит информацию об инструменте
        /// </summary>
        /// <param name="mess">Сообщение, в котором содержится информация об инструменте</param>
        /// <param name="ds">Настройки даты контракта.</param>
        /// <param name="strikeversion">Строка, в которой записана версия опциона.</param>
        /// <param name="strikeprice">Цена опциона.</param>
        /// <param name="putcall">Показывает тип опциона: колл - 0, пут - 1.</param>
        /// <returns>Возвращает экземпляр GAIB, который содержит информацию об инструменте</returns>
        private GAIB CreateOptionInstrument(InstrumentMessage mess, InstrDateSettings ds, int route, string strikeversion, double strikeprice, int putcall = -1, bool hiddenStrikesMode = false)
        {
            // r starts as the requested route and may be switched below to a route the forward
            // base instrument supports. The option itself is still created on the original route.
            int r = route;
            string forwardBaseInstrument = mess.ForwardBaseInstrument;
            string forwardBaseInstrumentDescr = mess.ForwardBaseInstrumentDescr;
            int? forwardBaseInstrumentCountryId = mess.ForwardBaseInstrumentCountryId;
            string forwardBaseInstrumentTradingExchange = mess.ForwardBaseInstrumentTradingExchange;
            // ForwardBaseInstrumentID must have a value here. Reading .Value on an empty nullable
            // throws InvalidOperationException.
            string tradableID = mess.ForwardBaseInstrumentID.Value.ToString();
            // When ds.Underlier is set, it replaces the message's forward base name whenever
            // hidden-strikes mode is on or the names differ. The net effect is that a non-empty
            // ds.Underlier is always used.
            if (!(string.IsNullOrEmpty(ds.Underlier) || !(hiddenStrikesMode || ((forwardBaseInstrument != ds.Underlier)))))
            {
                forwardBaseInstrument = ds.Underlier;
            }
            GAIB gaib = null;
            if (gaib == null)
            {
                // A stand-alone message describes the underlier. It is typed FUTURES when the date
                // settings carry an underlier date and MARGINED_SHARE otherwise, and it is tagged
                // with the same Exp2 marker used in BuildInstruments.
                InstrumentMessage forwardBaseInstrumentMessage = new InstrumentMessage
                {
                    Name = mess.ForwardBaseInstrument,
                    Id = tradableID,
                    RoutesSupported = mess.RoutesSupported,
                    TradableRoutes = mess.TradableRoutes,
                    Exp2 = "fakeNonFixedInstrument",
                    InstrType = ds.UnderlierDate.HasValue ? InstrumentTypeEnum.FUTURES : InstrumentTypeEnum.MARGINED_SHARE
                };
                if (!string.IsNullOrEmpty(forwardBaseInstrumentDescr))
                {
                    forwardBaseInstrumentMessage.Descr = forwardBaseInstrumentDescr;
                }
                if (forwardBaseInstrumentCountryId.HasValue)
                {
                    forwardBaseInstrumentMessage.CountryId = forwardBaseInstrumentCountryId.Value;
                }
                if (!string.IsNullOrEmpty(forwardBaseInstrumentTradingExchange))
                {
                    forwardBaseInstrumentMessage.TradingExchange = forwardBaseInstrumentTradingExchange;
                }

                var instrumentsByInstrumentId = InstrumentService.GetInstrumentsByInstrumentId(tradableID);
                // When instruments with this id already exist, the first one decides the routes.
                // If it lists neither tradable nor supported route r, r becomes its first tradable
                // route, or failing that its first supported route. Its route lists are then
                // copied onto the underlier message.
                if ((instrumentsByInstrumentId != null) && (instrumentsByInstrumentId.Count > 0))
                {
                    if (!instrumentsByInstrumentId[0].TradableRoutes.Contains(r) && !instrumentsByInstrumentId[0].RoutesSupported.Contains(r))
                    {
                        if (instrumentsByInstrumentId[0].TradableRoutes.Count > 0)
                        {
                            r = instrumentsByInstrumentId[0].TradableRoutes[0];
                        }
                        else if (instrumentsByInstrumentId[0].RoutesSupported.Count > 0)
                        {
                            r = instrumentsByInstrumentId[0].RoutesSupported[0];
                        }
                    }
                    forwardBaseInstrumentMessage.RoutesSupported = new List<int>(instrumentsByInstrumentId[0].RoutesSupported);
                    forwardBaseInstrumentMessage.TradableRoutes = new List<int>(instrumentsByInstrumentId[0].TradableRoutes);
                }
                // ds.UnderlierTradableId takes precedence over the message's forward base id as
                // the tradable id for the underlier.
                string tradableId = ds.UnderlierTradableId != null ? ds.UnderlierTradableId : tradableID;
                if (forwardBaseInstrumentMessage.InstrType == InstrumentTypeEnum.FUTURES)
                {
                    // An existing futures underlier with this tradable id and route is reused.
                    // Only when none exists is a new one created, with ContractMonthDate set to
                    // the underlier date.
                    gaib = InstrumentService.GetInstrumentByTradableIdRouteId(tradableId, r);
                    if (gaib == null)
                    {
                        gaib = InstrumentLoader.CreateInstrument(this.dataCache, forwardBaseInstrument, forwardBaseInstrumentMessage, new InstrDateSettings{ ContractMonthDate = ds.UnderlierDate.Value }, tradableId, r, true, BuildMode.Ib);
                    }
                }
                else
                {
                    // Underliers that are not futures are always created anew, with empty date
                    // settings.
                    gaib = InstrumentLoader.CreateInstrument(this.dataCache, forwardBaseInstrument, forwardBaseInstrumentMessage, new InstrDateSettings(), tradableId, r, true, BuildMode.Ib);
                }
                if (gaib == null)
                {
                    return null;
                }
            }
            string vi;
            string str5 = null;
            string text1 = "-1";
            // In hidden-strikes mode the option takes the message name and the underlier's
            // tradable id, and no strike settings are consulted.
            if (hiddenStrikesMode)
            {
                vi = mess.Name;
                text1 = gaib.TradableId;
            }
            else
            {
                // Strike settings are matched on version and on exact double equality of price. If
                // none match, the ticker stays null and the tradable id stays "-1".
                List<StrikePriceSettings> list = ds.StrikePricesList == null ? new List<StrikePriceSettings>() : ds.StrikePricesList.Where<StrikePriceSettings>(x => ((x.StrikeVersion == strikeversion) && (((double)x.StrikePrice) == strikeprice))).ToList<StrikePriceSettings>();
                string str3 = null;
                // When several settings match, the last one whose call or put side is enabled for
                // the requested side supplies the ticker, tradable id and description.
                foreach (StrikePriceSettings settings in list)
                {
                    if ((putcall == 0) && settings.CallEnabled)
                    {
                        str3 = settings.CallTicker;
                        text1 = settings.TradableIdCall;
                        str5 = settings.DescriptionCall;
                    }
                    else if ((putcall == 1) && settings.PutEnabled)
                    {
                        str3 = settings.PutTicker;
                        text1 = settings.TradableIdPut;
                        str5 = settings.DescriptionPut;
                    }
                }
                vi = str3;
            }
            int num2 = route;
            GAIB gaib2 = InstrumentLoader.CreateInstrument(this.dataCache, vi, mess, ds, text1, num2, true, BuildMode.Ib);
            gaib2.StrikeVersion = strikeversion;
            gaib2.StrikePrice = strikeprice;
            gaib2.PutCall = putcall;
            gaib2.ForwardBaseInstrument = gaib;
            // Descriptions are applied in rising precedence: the message description, then the
            // date-setting description, then the per-side description. The last of these sets only
            // Description and leaves SeriesDescription as it was.
            if (!string.IsNullOrEmpty(mess.Descr))
            {
                gaib2.Description = (gaib2.SeriesDescription = mess.Descr);
            }
            if (!string.IsNullOrEmpty(ds.Description))
            {
                gaib2.Description = (gaib2.SeriesDescription = ds.Description);
            }
            if (!string.IsNullOrEmpty(str5))
            {
                gaib2.Description = str5;
            }
            return gaib2;
        }

        /// <summary>
        /// Without strike settings, either because generateStrikes is false or because the list is
        /// null or empty, one hidden-strikes option is made. That option is expanded from
        /// strikeCache when strikes for this instrument and contract were loaded before, and
        /// returned alone otherwise.
        /// </summary>
        private List<GAIB> GenerateStrikeInstruments(string filter, InstrumentMessage im, InstrDateSettings ds, int route, bool generateStrikes, CancellationToken cancellationToken)
        {
            List<GAIB> list = new List<GAIB>();
            List<StrikePriceSettings> list2 = (generateStrikes && (ds.StrikePricesList != null)) ? ds.StrikePricesList : new List<StrikePriceSettings>();
            if (list2.Count == 0)
            {
                GAIB gaib = this.CreateOptionInstrument(im, ds, route, string.Empty, -1.0, -1, true);
                if (gaib == null)
                {
                    return list;
                }
                StrikeSet strikesUpperBounds;
                if (this.strikeCache.TryGetValue(im.Id, out var existedStrike) && existedStrike.TryGetValue(ds.ContractID, out strikesUpperBounds))
                {
                    // BuildStrikeInstruments calls back into this method with generateStrikes true
                    // only for settings that have strikes. That call therefore goes down the
                    // strike loop and does not return to this branch.
                    list.AddRange(this.BuildStrikeInstruments(strikesUpperBounds, gaib, filter));
                }
                else
                {
                    list.Add(gaib);
                }
                return list;
            }
            // Each strike can add a call and a put, and each one is kept only if it was created
            // and matches the filter.
            foreach (StrikePriceSettings settings in list2)
            {
                string strikeVersion = settings.StrikeVersion;
                double strikePrice = settings.StrikePrice;
                if (settings.CallEnabled)
                {
                    GAIB item = this.CreateOptionInstrument(im, ds, route, strikeVersion, strikePrice, 0, false);
                    if ((item != null) && this.MatchesFilter(item, filter))
                    {
                        list.Add(item);
                    }
                }
                if (settings.PutEnabled)
                {
                    GAIB gaib3 = this.CreateOptionInstrument(im, ds, route, strikeVersion, strikePrice, 1, false);
                    if ((gaib3 != null) && this.MatchesFilter(gaib3, filter))
                    {
                        list.Add(gaib3);
                    }
                }
                // Cancellation is checked after each strike. A cancelled run returns an empty list
                // rather than a partial one.
                if (cancellationToken.IsCancellationRequested)
                {
                    list.Clear();
                    break;
                }
            }
            return list;
        }

        /// <summary>
        /// Collects existing call and put instruments for the contract month from the option master
        /// instrument found for this id and route. It returns true when any were found, and also
        /// when cancelled; in the cancelled case the list is empty, so the caller adds nothing and
        /// skips generating strikes.
        /// </summary>
        private bool TryGetMasterStrikes(string filter, InstrumentMessage im, InstrDateSettings ds, int route, CancellationToken cancellationToken, out List<GAIB> strikes)
        {
            strikes = new List<GAIB>();
            GAIB optionMasterInstrument = this.parent.InstrumentLookup.jgsB(im.Id, route, null);
            if (optionMasterInstrument != null)
            {
                foreach (StrikePriceSettings settings in optionMasterInstrument.GetAllStrikePricesSettings(new BAMB(ds.ContractMonthDate)))
                {
                    if (settings.CallEnabled)
                    {
                        GAIB item = this.parent.GetInstrumentByTradableIdRouteId(settings.TradableIdCall, route);
                        if ((item != null) && this.MatchesFilter(item, filter))
                        {
                            strikes.Add(item);
                        }
                    }
                    if (settings.PutEnabled)
                    {
                        GAIB gaib3 = this.parent.GetInstrumentByTradableIdRouteId(settings.TradableIdPut, route);
                        if ((gaib3 != null) && this.MatchesFilter(gaib3, filter))
                        {
                            strikes.Add(gaib3);
                        }
                    }
                }
            }
            if (cancellationToken.IsCancellationRequested)
            {
                strikes.Clear();
                return true;
            }
            return (strikes.Count > 0);
        }

        /// <summary>
        /// Case-insensitive substring test on the display name or the description. For example,
        /// filter "abc" matches a display name "XABCY". A null or empty filter matches everything.
        /// </summary>
        private bool MatchesFilter(GAIB optionInstr, string filter)
        {
            if (optionInstr == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }
            string upper = filter.ToUpper();
            return (optionInstr.DisplayName.ToUpper().Contains(upper) || optionInstr.Description.ToUpper().Contains(upper));
        }

        /// <summary>
        /// Queries the strike set for one contract of the base option instrument, records it in
        /// strikeCache and returns the built strike instruments sorted by strike price, with call
        /// (0) before put (1) at equal prices.
        /// </summary>
        public List<GAIB> LoadStrikeInstruments(long contractID, GAIB baseOptInstrument, string filter)
        {
            StrikeQuery strikeQuery = new StrikeQuery();
            strikeQuery.azot = contractID;
            strikeQuery.azos = baseOptInstrument.InstrumentId;
            this.dataCache.uxy(strikeQuery);
            List<GAIB> list = new List<GAIB>();
            StrikeSet findedStrikes = strikeQuery.azpf as StrikeSet;
            if (findedStrikes != null)
            {
                // TryGetValue followed by GetOrAdd means that when two threads create the inner
                // dictionary at the same time, both end up using the one that was stored.
                if (!this.strikeCache.TryGetValue(baseOptInstrument.InstrumentId, out var conDict))
                {
                    conDict = new ConcurrentDictionary<long, StrikeSet>();
                    conDict = this.strikeCache.GetOrAdd(baseOptInstrument.InstrumentId, conDict);
                }
                // The update delegate returns the value already stored, so the first strike set
                // cached for a contract stays in place until ClearCaches, even when a newer one
                // arrives.
                conDict.AddOrUpdate(contractID, findedStrikes, (l, s) => s);
                list.AddRange(this.BuildStrikeInstruments(findedStrikes, baseOptInstrument, filter));
                list.Sort((m, n) =>
                {
                    if (m.StrikePrice != n.StrikePrice)
                        return m.StrikePrice.CompareTo(n.StrikePrice);
                    else
                        return m.PutCall.CompareTo(n.PutCall);
                });
            }
            return list;
        }

        /// <summary>
        /// Rebuilds a message from the base option instrument. Only date settings whose contract
        /// month equals the instrument's expiry date are filled with the strike set's afji entries
        /// and turned into instruments. Settings that end up with no strikes are skipped.
        /// </summary>
        private List<GAIB> BuildStrikeInstruments(StrikeSet findedStrikes, GAIB baseOptInstrument, string filter)
        {
            List<GAIB> list = new List<GAIB>();
            InstrumentMessage im = baseOptInstrument.CreateInstrumentMessage();
            foreach (InstrDateSettings settings in im.InstrDateSettingsList)
            {
                if ((findedStrikes != null) && ((settings.ContractMonthDate == baseOptInstrument.ExpDate) && (settings.ContractMonthDate == baseOptInstrument.ExpDate)))
                {
                    OptionContract.AssignToSettings(settings, findedStrikes.afji);
                    if ((settings.StrikePricesList == null) || (settings.StrikePricesList.Count == 0))
                    {
                        continue;
                    }
                    // CancellationToken.None is passed, so this expansion cannot be cancelled.
                    list.AddRange(this.GenerateStrikeInstruments(filter, im, settings, baseOptInstrument.RouteId, true, CancellationToken.None));
                }
            }
            return list;
        }

        /// <summary>
        /// An empty asset name returns a new empty list without querying. Otherwise a cached list
        /// is returned when present, and a FilterRequest keyed on the asset name is sent only when
        /// there is none.
        /// </summary>
        internal List<GAIB> GetInstrumentsForAsset(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return new List<GAIB>();
            }
            List<GAIB> cachedInstruments = (GetCachedAssetInstruments(assetName));
            if (cachedInstruments != null)
                return cachedInstruments;

            FilterRequest filterRequest = new FilterRequest();
            filterRequest.azqc = assetName;
            (this.dataCache).uxz(filterRequest);
            InstrumentQueryResult info = filterRequest.azqf;
            List<GAIB> list = new List<GAIB>();
            if ((info != null) && (info.afic != null))
            {
                // Assets are built with strike generation on and option master mode off.
                list = this.BuildInstruments((string)string.Empty, info.afic, CancellationToken.None, true, false, LookupMode.BY_NAME).ToList<GAIB>();
                this.RegisterExchanges(info);
            }
            // The list is cached even when empty, so an asset with no instruments is not queried
            // again until ClearCaches.
            CacheAssetInstruments(assetName, list);
            return list;
        }

        /// <summary>
        /// Eviction runs before insertion and removes one entry only when the count is already
        /// above 500. A newly added asset can therefore bring the cache to 501 entries, and no
        /// further.
        /// </summary>
        private void CacheAssetInstruments(string assetName, List<GAIB> instruments)
        {
            if (assetCache.Count > MaxAssetCacheSize)
            {
                assetCache.RemoveAt(0);
            }
            assetCache[assetName] = instruments;
        }

        private List<GAIB> GetCachedAssetInstruments(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            // The OrderedDictionary indexer returns null for a missing key, which the caller
            // treats as a cache miss.
            return assetCache[assetName] as List<GAIB>;
        }

        /// <summary>
        /// Normalizes the filter name with CachedInstrument.zgIB. If there is no filter text, no
        /// exchange list and no type list, it returns an empty list without invoking the callback.
        /// Otherwise the query result comes from filterCache or a new FilterRequest, is built into
        /// instruments, passed to the callback and then returned.
        /// </summary>
        public List<GAIB> FindInstruments(WaitCallback callback, CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false, byte? delivery = null, bool isSymbolLookup = false)
        {
            string str = string.IsNullOrEmpty(filterName) ? "" : CachedInstrument.zgIB(filterName);
            if (((string.IsNullOrEmpty(str) && (exchanges == null)) && (instrumentTypes == null)))
            {
                return new List<GAIB>();
            }
            InstrumentQueryResult ids = this.GetCachedFilterResult(str, exchanges, instrumentTypes, OptionMasterLookupMode, delivery);
            if (ids == null)
            {
                FilterRequest filter2 = new FilterRequest
                {
                    azpy = str,
                    azpz = exchanges,
                    azqa = instrumentTypes,
                    azpx = OptionMasterLookupMode,
                    azqb = delivery
                };
                // Symbol lookup sets azqd to 1 only outside option master mode.
                if (isSymbolLookup && !OptionMasterLookupMode)
                {
                    filter2.azqd = (byte)1;
                }
                this.dataCache.uxz(filter2);
                ids = filter2.azqf;
                // The result is stored under a key made from the raw filterName, while the lookup
                // above used the normalized text in str.
                this.CacheFilterResult(ids, filterName, exchanges, instrumentTypes, OptionMasterLookupMode, delivery);
            }
            List<GAIB> list2 = new List<GAIB>();
            if (ids?.afic != null)
            {
                list2 = this.BuildInstruments(str, ids.afic, cancellationToken, generateStrikes, OptionMasterLookupMode, LookupMode.BY_NAME);
            }

            // The callback receives the same list that is returned, on the calling thread.
            callback?.Invoke(list2);
            return list2;
        }

        /// <summary>
        /// Builds instruments from each query record on every valid route for that record. Options
        /// become either option master entries or strike instruments, and other types go through
        /// InstrumentLoader.LoadInstruments. Cancellation is checked after each record, and a
        /// cancelled call returns an empty list.
        /// </summary>
        public List<GAIB> BuildInstruments(string filter, List<InstrumentRecord> nfiiList, CancellationToken cancellationToken, bool generateStrikes = true, bool OptionMasterLookupMode = false, LookupMode lookupMode = LookupMode.BY_NAME)
        {
            List<GAIB> list = new List<GAIB>();
            foreach (InstrumentRecord info in nfiiList)
            {
                InstrumentMessage m = new InstrumentMessage
                {
                    Name = info.afig,
                    TradingExchange = info.afij,
                    MarketDataExchange = info.afik,
                    CountryId = info.afil,
                    InstrType = info.afih,
                    TypeId = info.afii,
                    Id = info.afie,
                    TradableId = info.afif,
                    ForwardBaseInstrument = info.afim,
                    ForwardBaseInstrumentID = info.afiv,
                    ForwardBaseInstrumentDescr = info.afio,
                    ForwardBaseInstrumentCountryId = info.afip,
                    ForwardBaseInstrumentTradingExchange = info.afiq,
                    Exp2 = "fakeNonFixedInstrument",                    
                    InstrDateSettingsList = info.afid,
                    UseOptionDescription = info.afis,
                    Descr = info.afix
                };
                if (info.afiw != null)
                {
                    m.LanguageAliases = info.afiw.GetClone();
                }
                // A route can count as both tradable and info, so it can appear in both lists.
                // Route ids that the data cache cannot resolve are left out of both.
                List<int> recievedRoutes = new List<int>();
                List<int> tradingRoutes = new List<int>();
                foreach (int item in info.afiy)
                {
                    Route route = this.dataCache.axlp.GwoB(item);
                    if ((route != null) && route.IsTradable)
                    {
                        tradingRoutes.Add(item);
                    }
                    if ((route != null) && route.IsInfo)
                    {
                        recievedRoutes.Add(item);
                    }
                }
                m.TradableRoutes = new List<int>(tradingRoutes);
                m.RoutesSupported = new List<int>(recievedRoutes);
                foreach (int routeId in this.parent.GetValidRouteIDs(m.TradableRoutes,m.RoutesSupported))
                {
                    List<GAIB> collection = new List<GAIB>();
                    Route route = this.dataCache.axlp.GwoB(routeId);
                    // Routes the data cache cannot resolve are labeled by id, for example
                    // "ROUTE_ID_7".
                    string str = (route != null) ? route.Name : "ROUTE_ID_" + routeId.ToString();
                    if (m.InstrType == InstrumentTypeEnum.OPTIONS)
                    {
                        // In option master mode each route gets one CachedInstrument for the
                        // option itself. Its description falls back to the forward base
                        // description when the option's own description is empty.
                        if (OptionMasterLookupMode)
                        {
                            // The fallback is written into the shared message, so it also applies
                            // to the routes that follow.
                            if (string.IsNullOrEmpty(m.Descr) && !string.IsNullOrEmpty(m.ForwardBaseInstrumentDescr))
                            {
                                m.Descr = m.ForwardBaseInstrumentDescr;
                            }
                            collection.Add(new CachedInstrument(this.dataCache.axlj, this.dataCache, m, m.Id, routeId));
                        }
                        else
                        {
                            foreach (InstrDateSettings settings in m.InstrDateSettingsList)
                            {
                                List<GAIB> list4;
                                // Existing strikes from the option master instrument are
                                // preferred; generated strike instruments are used only when none
                                // are found.
                                if (this.TryGetMasterStrikes(filter, m, settings, routeId, cancellationToken, out list4))
                                {
                                    collection.AddRange(list4);
                                }
                                else
                                {
                                    collection.AddRange(this.GenerateStrikeInstruments(filter, m, settings, routeId, generateStrikes, cancellationToken));
                                }
                            }
                        }
                    }
                    else
                    {
                        List<GAIB> list5 = InstrumentLoader.LoadInstruments(this.dataCache, m, routeId, cancellationToken, BuildMode.IbStrict);
                        collection.AddRange(list5);
                    }
                    foreach (GAIB gaib in collection)
                    {
                        gaib.RouteName = str;
                    }
                    list.AddRange(collection);
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    list.Clear();
                    return list;
                }
            }
            return list;
        }

        /// <summary>
        /// An instrument is kept under any of three rules. First, options pass unfiltered when both
        /// strike generation and option master mode are off. Second, in option master mode, an
        /// instrument passes when its forward base short name contains the pattern. Third, any
        /// instrument passes when its normalized display name contains the pattern. All matches
        /// ignore case.
        /// </summary>
        public static IEnumerable<GAIB> FilterInstruments(IEnumerable<GAIB> unfilteredList, string pattern, CancellationToken cancellationToken, bool optionMasterLookupMode = false, bool generateStrikes = true, bool optionInstrumentLookupMode = false)
        {
            List<GAIB> list = new List<GAIB>();
            foreach (GAIB instrument in unfilteredList)
            {
                if (!generateStrikes && (!optionMasterLookupMode && (instrument.InstrType == InstrumentTypeEnum.OPTIONS)))
                {
                    list.Add(instrument);
                    continue;
                }
                if ((instrument.ForwardBaseInstrument != null) && (optionMasterLookupMode && (instrument.ForwardBaseInstrument.ShortName.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) >= 0)))
                {
                    list.Add(instrument);
                    continue;
                }
                if (CachedInstrument.zgIB(instrument.DisplayName).IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    list.Add(instrument);
                }
                // Unlike the builders above, cancellation here throws OperationCanceledException.
                // Items accepted by the first two rules skip this check.
                cancellationToken.ThrowIfCancellationRequested();
            }
            return list;
        }

        /// <summary>
        /// A null filter name returns null without a lookup. A key that is absent also yields null
        /// through the OrderedDictionary indexer.
        /// </summary>
        private InstrumentQueryResult GetCachedFilterResult(string filterName, List<string> exchanges, List<InstrumentTypeEnum> instrumentTypes, bool OptionMasterLookupMode, byte? delivery)
        {
            InstrumentQueryResult c = null;
            if (filterName != null)
            {
                c = this.filterCache[BuildFilterKey(filterName, OptionMasterLookupMode, delivery, instrumentTypes, exchanges)] as InstrumentQueryResult;
            }
            return c;
        }

        /// <summary>
        /// Sends the query through the instrument's own data cache, with the instrument id in azoq,
        /// and feeds any returned message into this class's data cache. It returns false when the
        /// instrument is null, when NonFixedList is false or when no message comes back.
        /// </summary>
        public bool RefreshInstrument(GAIB instrument)
        {
            if (instrument == null)
            {
                return false;
            }
            if (!parent.NonFixedList)
                return false;
            InstrumentQuery instrumentQuery = new InstrumentQuery();
            instrumentQuery.azoq = (instrument.InstrumentId);
            instrument.DataCache?.uxz(instrumentQuery);
            InstrumentMessage m = instrumentQuery.azpf as InstrumentMessage;
            if (m == null)
            {
                return false;
            }
            this.dataCache.newMessage(dataCache, m);
            return true;
        }

        /// <summary>
        /// Convert.ToInt32 throws FormatException for an instrument id that is not numeric. The
        /// quote route id is added only when the route can be found by the instrument's route name.
        /// </summary>
        public bool UpdateYieldRate(GAIB instrument)
        {
            if (instrument == null)
            {
                return false;
            }
            YieldRequest yieldRequest = new YieldRequest();
            yieldRequest.aztn = Convert.ToInt32(instrument.InstrumentId);
            Route route = this.dataCache.axlp.GAoB(instrument.RouteName);
            if (route != null)
            {
                yieldRequest.azto = route.QuoteRouteId;
            }
            instrument.DataCache?.uxz(yieldRequest);
            // An empty aztp means no yield came back, so YieldRate is left unchanged and false is
            // returned.
            if (!yieldRequest.aztp.HasValue)
            {
                return false;
            }
            float num = yieldRequest.aztp.Value;
            instrument.YieldRate = num;
            return true;
        }

        /// <summary>
        /// Returns null when dataCache.axln is null. A non-numeric instrument id leaves azol unset,
        /// but the request is still sent.
        /// </summary>
        public InstrumentInfo GetInstrumentDetails(GAIB instrument)
        {
            if (dataCache.axln == null)
                return null;
            InstrumentInfoRequest msg = new InstrumentInfoRequest();
            int id;
            if (int.TryParse(instrument.InstrumentId, out id))
            {
                msg.azol = id;
            }
            dataCache.uxy(msg);
            InstrumentInfo info = msg.azpf as InstrumentInfo;
            if (info != null)
            {
                return info;
            }
            return null;
        }

        /// <summary>
        /// Always returns a new empty list; param is not read.
        /// </summary>
        public List<GAIB> GetUnsupportedInstruments(LookupParams param)
        {
            return new List<GAIB>();
        }

        /// <summary>
        /// Always returns a new empty list; param is not read.
        /// </summary>
        public List<GAIB> GetDisabledInstruments(LookupParams param)
        {
            return new List<GAIB>();
        }

        /// <summary>
        /// Runs the lookup on a task started with Task.Factory.StartNew.
        /// GetInstrumentForDescription can block in Monitor.Enter while another thread loads the
        /// same id, and the task keeps that wait off the caller's thread.
        /// </summary>
        internal Task<GAIB> GetInstrumentAsync(InstrumentDescription instrumentDescription)
        {
            return Task<GAIB>.Factory.StartNew(() => this.GetInstrumentForDescription(instrumentDescription));
        }

        /// <summary>
        /// Passes the exchange name to dataCache.uzz. RegisterExchanges calls this once for each
        /// distinct exchange in a query result.
        /// </summary>
        private void RequestExchange(string exchange)
        {
            this.dataCache.uzz(exchange);
        }

        /// <summary>
        /// Selects which request dictionary GetRequestDictionary returns for a lookup.
        /// </summary>
        private enum LookupKind
        {
            INSTRUMENT = 0,
            INSTRUMENT_ID = 1,
            COMPLEX_INSTRUMENT = 2
        }
    }
}
