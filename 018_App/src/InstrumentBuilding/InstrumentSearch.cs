/*
 * Resolves trading instruments through vendor requests and turns vendor instrument lists into
 * IInstrument objects, including call and put options generated per strike. Single lookups by
 * name, tradable id or instrument id go through BeginRequest and CompleteRequest. These keep one
 * CacheEntry per key and lock on that entry, so concurrent callers for the same key wait for the
 * first request instead of sending their own. Found messages are published to the DataCache2, and
 * the instrument is then read back from the InstrumentCache. List queries by filter or asset are
 * cached in two insertion-ordered dictionaries trimmed from the oldest end, and BuildInstruments
 * expands each vendor record once per route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Specialized;

using LorbeVik.Cache.Instruments;

using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

using TradeHistory;
using OrderTypes;
using App.DataSource;
using App.Messages;
using Charting;
using Connections;
using NumberFormatter = Trading.Orders.CachedInstrument;

namespace InstrumentBuilding
{
    /// <summary>
    /// Holds the per-key request bookkeeping and the list caches; the vendor replies are read from
    /// the request object right after the send call returns.
    /// </summary>
    class InstrumentLookup
    {
        /// <summary>
        /// Selects which of the three request dictionaries a key belongs to, so the same string
        /// used as a name and as an id does not collide.
        /// </summary>
        enum LookupKind
        {
            ByName,
            ByTradableId,
            ByInstrumentId
        }

        public InstrumentLookup(DataCache2 dataCache, App.DataSource.InstrumentCache parent)
        {
            this.dataCache = dataCache;
            instrumentCache = parent;
        }

        /// <summary>
        /// Clears every finished request and every result cache. After this, names and ids that failed before are
        /// asked of the vendor again.
        /// </summary>
        internal void ClearCaches()
        {
            // Only entries with a result are removed; in-flight entries stay so the threads
            // waiting on them are still released by CompleteRequest.
            ClearCompletedRequests(nameRequests);
            ClearCompletedRequests(tradableIdRequests);
            ClearCompletedRequests(instrumentIdRequests);
            filterResults.Clear();
            assetInstruments.Clear();
        }

        /// <summary>
        /// Removes entries whose Result is set, keeping those still null (in flight), under the
        /// same lock that BeginRequest and CompleteRequest take.
        /// </summary>
        private static void ClearCompletedRequests(Dictionary<string, CacheEntry> dict)
        {
            lock (dict)
            {
                // The keys are copied with ToList first, because removing from a Dictionary while
                // enumerating it throws.
                foreach (var key in dict.Where(p => p.Value.Result.HasValue).Select(p => p.Key).ToList())
                    dict.Remove(key);
            }
        }

        /// <summary>
        /// Records the outcome for the key and releases the monitor that BeginRequest left held on
        /// the entry, so threads blocked there wake, see the result and return without querying. It
        /// has to run on the thread that got null from BeginRequest, because only the owning thread
        /// can exit a monitor; each caller does this in a finally block.
        /// </summary>
        private void CompleteRequest(string key, LookupKind requestBy, bool result)
        {
            Dictionary<string, CacheEntry> dict = GetRequestDictionary(requestBy);
            CacheEntry v;
            bool? wasNull;
            // If no entry exists for the key, a finished entry is stored and no monitor is exited,
            // as there is no in-flight entry to release. Otherwise the previous result is kept in
            // wasNull to decide below whether this call ended an in-flight request.
            lock (dict)
            {
                if (!dict.TryGetValue(key, out v))
                {
                    dict[key] = v = new CacheEntry(result);
                    return;
                }
                wasNull = v.Result;
                v.Result = result;
            } // v.Result == null && other threads locked in first lock statement

            // Only an entry that was still in flight is released. Monitor.Exit throws
            // SynchronizationLockException when this thread does not own the monitor, and the
            // empty catch swallows that.
            if (!wasNull.HasValue)
            {
                try
                {
                    System.Threading.Monitor.Exit(v);
                }
                catch { }
            }
        }

        /// <summary>
        /// Null or empty names return null without a request. A found message is pushed into the
        /// data cache so that the search below can see it.
        /// </summary>
        public IInstrument FindInstrumentByName(string instrumentName, bool useDisplayName = false)
        {
            if (System.String.IsNullOrEmpty(instrumentName))
                return null;

            var res = RequestByName(instrumentName, useDisplayName);
            if (res != null)
                dataCache.newMessage(dataCache, res);

            // The search compares DisplayName whatever useDisplayName was, and it also runs when
            // the request was skipped because the key had a stored result.
            return instrumentCache.GetAllInstruments().FirstOrDefault(item => item.DisplayName == instrumentName);
        }

        /// <summary>
        /// Fetches the tradable id once per id, then picks the cached instrument with that id on
        /// the given route; null when none matches.
        /// </summary>
        public IInstrument FindInstrumentByTradableId(System.Int64 tradableID, int routeID)
        {
            // -1 is treated as "no tradable id" and never sent to the vendor.
            if (tradableID.ToString() == "-1")
                return null;

            FetchByTradableId(tradableID);

            // TradableId is stored as a string, so the id is compared in its decimal text form.
            return instrumentCache.GetAllInstruments().FirstOrDefault(item => item.TradableId == tradableID.ToString() && item.RouteId == routeID);
        }

        /// <summary>
        /// Returns the vendor's InstrumentMessage only to the thread that actually sent the
        /// request; callers that found a stored result, or waited on another thread's request, get
        /// null.
        /// </summary>
        private InstrumentMessage RequestByName(string instrumentName, bool useDisplayName)
        {
            if (BeginRequest(instrumentName, LookupKind.ByName).HasValue)
                return null;

            InstrumentMessage instrumentMessage = null;
            try
            {
                // Returning here still runs the finally block, so with remote lookup off the name
                // is recorded as failed and is not tried again until ClearCaches.
                if (!instrumentCache.UseRemoteLookup)
                {
                    return null;
                }

                NotificationMessage req = new NotificationMessage();
                req.Title = instrumentName;
                // The display-name flag travels in IsRead of the request.
                req.IsRead = useDisplayName;

                dataCache.SendVendorMessage(req);

                // A reply of any other type, or none, counts as a failed lookup.
                instrumentMessage = req.SourceMessage as InstrumentMessage;
            }
            finally
            {
                // A false result is cached too, so a name the vendor does not know is not asked
                // again.
                CompleteRequest(instrumentName, LookupKind.ByName, instrumentMessage != null);
            }

            return instrumentMessage;
        }

        /// <summary>
        /// Unlike the name and instrument-id paths, this method publishes the reply to the data
        /// cache itself and returns nothing.
        /// </summary>
        internal void FetchByTradableId(System.Int64 tradableID)
        {
            // The key is the id in decimal text, e.g. 12345 becomes "12345".
            string key = System.String.Format("{0}", tradableID);
            if (BeginRequest(key, LookupKind.ByTradableId).HasValue)
                return;

            InstrumentMessage instrumentMessage = null;
            try
            {
                if (!instrumentCache.UseRemoteLookup)
                {
                    return;
                }

                NotificationMessage req = new NotificationMessage();
                // The tradable id is carried in the TimestampMs field of the request.
                req.TimestampMs = tradableID;

                dataCache.SendVendorMessage(req);

                instrumentMessage = req.SourceMessage as InstrumentMessage;
                if (instrumentMessage != null)
                    dataCache.newMessage(dataCache, instrumentMessage);
            }
            finally
            {
                CompleteRequest(key, LookupKind.ByTradableId, instrumentMessage != null);
            }
        }

        /// <summary>
        /// Requests the instrument id if it has not been looked up, publishes a reply, then reads
        /// the instrument from the cache by its description.
        /// </summary>
        internal IInstrument ResolveDescription(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
        {
            var res = RequestByInstrumentId(instrumentDescription.InstrumentId, instrumentDescription.RouteId);
            if (res != null)
                dataCache.newMessage(dataCache, res);

            return instrumentCache.FindCachedInstrument(instrumentDescription);
        }

        /// <summary>
        /// Same as ResolveDescription but returns the raw message, which is null when the id had a
        /// stored result or the request failed.
        /// </summary>
        internal InstrumentMessage ResolveInstrumentId(string instrumentID, int routeID)
        {
            InstrumentMessage res = RequestByInstrumentId(instrumentID, routeID);
            if (res != null)
                dataCache.newMessage(dataCache, res);

            return res;
        }

        /// <summary>
        /// The key is the instrument id alone, so the same id on two routes shares one entry: a
        /// failure on one route also blocks the other.
        /// </summary>
        private InstrumentMessage RequestByInstrumentId(string instrumentID, int routeID)
        {
            if (BeginRequest(instrumentID, LookupKind.ByInstrumentId).HasValue)
                return null;

            InstrumentMessage instrumentMessage = null;
            try
            {
                if (!instrumentCache.UseRemoteLookup)
                {
                    return null;
                }

                // An unknown route ends the request and, through finally, records the id as
                // failed; the route object itself is not put into the request.
                var route = dataCache.RouteCache.FindRouteById(routeID);
                if (route == null)
                {
                    return null;
                }

                NotificationMessage req = new NotificationMessage();
                req.Body = instrumentID;
                dataCache.SendVendorMessage(req);

                instrumentMessage = req.SourceMessage as InstrumentMessage;
            }
            finally
            {
                CompleteRequest(instrumentID, LookupKind.ByInstrumentId, instrumentMessage != null);
            }

            return instrumentMessage;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any value outside the three kinds.
        /// </summary>
        private Dictionary<string, CacheEntry> GetRequestDictionary(LookupKind requestBy)
        {
            System.Collections.Generic.Dictionary<string, CacheEntry> res;
            switch (requestBy)
            {
                case LookupKind.ByName: res = nameRequests; break;
                case LookupKind.ByInstrumentId: res = instrumentIdRequests; break;
                case LookupKind.ByTradableId: res = tradableIdRequests; break;
                default: throw new System.ArgumentOutOfRangeException("requestBy");
            }
            return res;
        }

        /// <summary>
        /// Returns the stored result when the key was already looked up (true found, false failed),
        /// and the caller then skips the vendor. Returns null when the caller must do the request;
        /// that thread then holds the entry's monitor and must finish with CompleteRequest.
        /// Example: two threads ask for the same name; the first creates the entry and enters its
        /// monitor, the second finds Result null and blocks on Monitor.Enter until CompleteRequest
        /// sets Result and exits, then gets that value back.
        /// </summary>
        private bool? BeginRequest(string key, LookupKind requestBy)
        {
            Dictionary<string, CacheEntry> dict = GetRequestDictionary(requestBy);
            CacheEntry v;
            // A new entry is created under the dictionary lock so that all threads asking for the
            // same key wait on one CacheEntry object.
            lock (dict)
            {
                if (!dict.TryGetValue(key, out v))
                {
                    dict[key] = v = new CacheEntry();
                }
                else if (v.Result.HasValue)
                    return v.Result;
            }

            // The monitor is entered after the dictionary lock is released, so a thread blocked
            // here does not keep other keys, or CompleteRequest, from taking that lock.
            System.Threading.Monitor.Enter(v); // will only wait here if v.Result == null

            // The request may have finished between leaving the dictionary lock and getting the
            // monitor; then the monitor is released at once and the stored result returned, so
            // only a thread that sees null keeps holding it.
            if (v.Result.HasValue)
            {
                System.Threading.Monitor.Exit(v);
            }

            return v.Result;
        }

        /// <summary>
        /// Joins the query parameters with colons, e.g. "ABC", false, delivery 2 gives
        /// "ABC:False:2:" followed by the two hash values; a null delivery becomes a single space
        /// and null exchanges an empty segment.
        /// </summary>
        static string BuildFilterKey(string filterName, bool OptionMasterLookupMode, byte? delivery, System.Collections.Generic.List<InstrumentTypeEnum> instrumentTypes, System.Collections.Generic.List<System.String> exchanges)
        {
            return filterName + ":" + OptionMasterLookupMode + ":" + (delivery.HasValue ? delivery.Value.ToString() : " ") + ":" + Utils.XorHashCodes(instrumentTypes).ToString() + ":" + (exchanges != null ? Utils.XorHashCodes(exchanges).ToString() : "");
        }

        /// <summary>
        /// Null responses or null filter names are not cached, so such queries go to the vendor
        /// again next time; returns whether anything was stored.
        /// </summary>
        bool CacheFilterResult(InstrumentListResponse2 value, string filterName, System.Collections.Generic.List<System.String> exchanges, System.Collections.Generic.List<InstrumentTypeEnum> instrumentTypes, bool OptionMasterLookupMode, byte? delivery)
        {
            if (value != null && filterName != null)
            {
                // Every exchange that appears in the response is selected in the data cache before
                // the response is stored.
                SelectExchanges(value);
                filterResults[BuildFilterKey(filterName, OptionMasterLookupMode, delivery, instrumentTypes, exchanges)] = value;

                // OrderedDictionary keeps insertion order, so index 0 is the oldest entry; the
                // cache is held at 400 entries. Overwriting an existing key keeps its old
                // position.
                while (filterResults.Count > 400)
                    filterResults.RemoveAt(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls SelectExchange once per distinct exchange found in the response's instruments.
        /// </summary>
        void SelectExchanges(InstrumentListResponse2 value)
        {
            value.Instruments.Select(info => info.Exchange)
                                     .Distinct()
                                     .ToList()
                                     .ForEach(SelectExchange);
        }

        /// <summary>
        /// Builds one option and its underlier. With hiddenStrikesMode the option stands for a
        /// whole expiry and takes its name from the message and its tradable id from the underlier;
        /// otherwise strikeprice and putcall pick the ticker, tradable id and description from the
        /// matching strike settings. Returns null when the underlier cannot be built.
        /// </summary>
        private IInstrument CreateOption(InstrumentMessage mess, InstrDateSettings ds, int route, double strikeprice = -1, int putcall = -1, bool hiddenStrikesMode = false)
        {
            string underlierName = mess.ForwardBaseInstrument;
            string underlierTradableId = mess.ForwardBaseInstrumentID.Value.ToString();
            // A non-empty ds.Underlier replaces the message's underlier name in every case, since
            // it is only skipped when both names are already equal.
            if (!System.String.IsNullOrEmpty(ds.Underlier))
            {
                if (hiddenStrikesMode || underlierName != ds.Underlier)
                {
                    underlierName = ds.Underlier;
                }
            }

            IInstrument underlierInstr = null;
            // underlierInstr is null here in every case, so this block always runs.
            if (underlierInstr == null)
            {
                InstrumentMessage mess1 = new InstrumentMessage();
                mess1.Name = mess.ForwardBaseInstrument;
                mess1.Id = mess.Id;
                mess1.RoutesSupported = mess.RoutesSupported;
                mess1.TradableRoutes = mess.TradableRoutes;
                mess1.Exp2 = "fakeNonFixedInstrument";
                // A set UnderlierDate makes the underlier a future with that contract month;
                // otherwise it is built as an equity.
                mess1.InstrType = ds.UnderlierDate.HasValue ? InstrumentTypeEnum.FUTURES : InstrumentTypeEnum.EQUITIES;
                var underlierInstrs = TradeApplication.Instance.TradeManager.Instruments.GetInstrumentsForTradable(underlierTradableId);
                if (underlierInstrs != null && underlierInstrs.Count > 0)
                {
                    // If the first known instrument for the underlier does not list the requested
                    // route, route switches to its first tradable route, or failing that its first
                    // supported route. The changed route is also used for the option built further
                    // down.
                    if (!underlierInstrs[0].TradableRoutes.Contains(route) && !underlierInstrs[0].RoutesSupported.Contains(route))
                    {
                        if (underlierInstrs[0].TradableRoutes.Count > 0)
                            route = underlierInstrs[0].TradableRoutes[0];
                        else if (underlierInstrs[0].RoutesSupported.Count > 0)
                            route = underlierInstrs[0].RoutesSupported[0];
                    }

                    mess1.RoutesSupported = new List<int>(underlierInstrs[0].RoutesSupported);
                    mess1.TradableRoutes = new List<int>(underlierInstrs[0].TradableRoutes);
                }

                // An explicit UnderlierTradableId in the date settings wins over the id taken from
                // the message.
                string underlierTradableIdSrc = ds.UnderlierTradableId != null ? ds.UnderlierTradableId : underlierTradableId;
                if (mess1.InstrType == InstrumentTypeEnum.FUTURES)
                    underlierInstr = InstrumentBuilder.CreateInstrument(dataCache, underlierName, mess1, new InstrDateSettings() { ContractMonthDate = ds.UnderlierDate.Value }, underlierTradableIdSrc, route, true, ServiceState.ay_DEFAULT);
                else
                    underlierInstr = InstrumentBuilder.CreateInstrument(dataCache, underlierName, mess1, new InstrDateSettings(), underlierTradableIdSrc, route, true, ServiceState.ay_DEFAULT);

                if (underlierInstr == null)
                {
                    return null;
                }
            }

            string name = null;
            string description = null;
            string tradableId = "-1";
            if (hiddenStrikesMode)
            {
                name = mess.Name;
                tradableId = underlierInstr.TradableId;
            }
            else
            {
                string n = null;
                // Strikes are matched by exact double equality; if several match, the last enabled
                // one wins. With no match, name stays null and tradableId stays "-1".
                foreach (var si in ds.StrikePricesList != null ? ds.StrikePricesList.Where(x => x.StrikePrice == strikeprice).ToList() : new List<StrikePriceSettings>())
                {
                    if (putcall == (int)OptionPutCallEnum.Call && si.CallEnabled)
                    {
                        n = si.CallTicker;
                        tradableId = si.TradableIdCall;
                        description = si.DescriptionCall;
                    }
                    else if (putcall == (int)OptionPutCallEnum.Put && si.PutEnabled)
                    {
                        n = si.PutTicker;
                        tradableId = si.TradableIdPut;
                        description = si.DescriptionPut;
                    }
                }
                name = n;
            }

            var res = InstrumentBuilder.CreateInstrument(dataCache, name, mess, ds, tradableId, route, true, ServiceState.ay_DEFAULT);
            res.StrikePrice = strikeprice;
            res.PutCall = putcall;
            res.ForwardBaseInstrument = underlierInstr;

            // Descriptions are applied in rising priority: the message's, then the date settings'
            // (both overwrite Description and SeriesDescription), then the per-strike one, which
            // changes only Description.
            if (!System.String.IsNullOrEmpty(mess.Descr))
            {
                res.Description = res.SeriesDescription = mess.Descr;
            }

            if (!System.String.IsNullOrEmpty(ds.Description))
            {
                res.Description = res.SeriesDescription = ds.Description;
            }

            if (!System.String.IsNullOrEmpty(description))
            {
                res.Description = description;
            }

            return res;
        }

        /// <summary>
        /// Appends to the caller's list instead of returning one, so BuildInstruments can collect
        /// several expiries into one per-route list.
        /// </summary>
        private void AddOptions(System.Collections.Generic.List<IInstrument> result, InstrumentMessage im, InstrDateSettings ds, int route, bool generateStrikes, System.Threading.CancellationToken cancellationToken)
        {
            // When strikes are not generated, or the list is empty, exactly one hidden-strikes
            // option is added for the date instead. That entry is skipped if CreateOption
            // returned null.
            var strikePrices = generateStrikes ? ds.StrikePricesList : new List<StrikePriceSettings>();
            if (strikePrices.Count == 0)
            {
                var hiddenOption = CreateOption(im, ds, route, -1, -1, true);
                if (hiddenOption != null)
                {
                    result.Add(hiddenOption);
                }
            }

            // For each strike the call is added before the put, and a side whose flag is off is
            // skipped.
            foreach (var price in strikePrices)
            {
                var stringPrice = price.StrikePrice;

                if (price.CallEnabled)
                {
                    var callOption = CreateOption(im, ds, route, stringPrice, (int)OptionPutCallEnum.Call);
                    if (callOption != null)
                    {
                        result.Add(callOption);
                    }
                }

                if (price.PutEnabled)
                {
                    var putOption = CreateOption(im, ds, route, stringPrice, (int)OptionPutCallEnum.Put);
                    if (putOption != null)
                    {
                        result.Add(putOption);
                    }
                }

                // Cancellation is checked after each strike and empties the whole list passed in,
                // including entries added by earlier calls.
                if (cancellationToken.IsCancellationRequested)
                {
                    result.Clear();
                    return;
                }
            }
        }

        /// <summary>
        /// Asks the vendor for the strikes of the contract and builds every call and put for the
        /// expiry of baseOptInstrument on its route. The callback, when given, runs on this thread
        /// with the sorted list, empty or not; the return value says whether any option was built.
        /// </summary>
        public bool GetOptionsForContract(System.Action<System.Collections.Generic.List<IInstrument>> callback, System.Int64 contractID, IInstrument baseOptInstrument)
        {
            var req = new SessionRequest();
            req.Handle = contractID;
            req.Title = baseOptInstrument.InstrumentId;

            dataCache.SendVendorMessage(req);

            List<IInstrument> result = new List<IInstrument>();

            // In the expert session the request is still sent but no options are built, so the
            // callback receives an empty list and false is returned.
            if (Utils.CurrentSession != InstrumentMode.ag_EXPERT)
            {
                var strikeData = req.SourceMessage as InstrumentStrikesResponse;
                var im = baseOptInstrument.CreateInstrumentMessage();
                foreach (InstrDateSettings dateSetting in im.InstrDateSettingsList)
                {
                    // Only date settings whose contract month equals the base instrument's expiry
                    // get the received strikes; strikes are generated for those and cancellation
                    // is not possible here.
                    if (strikeData != null && dateSetting.ContractMonthDate == baseOptInstrument.ExpDate && dateSetting.ContractMonthDate == baseOptInstrument.ExpDate)
                    {
                        dateSetting.StrikePricesList = strikeData.Strikes;
                        InstrumentModels.InstrumentDate.ApplyTo(dateSetting, strikeData.StrikeDetails);
                        AddOptions(result, im, dateSetting, baseOptInstrument.RouteId, true, System.Threading.CancellationToken.None);
                    }
                }
            }

            // Sorted by strike ascending, then by the numeric PutCall value for equal strikes.
            result.Sort((m, n) =>
            {
                if (m.StrikePrice != n.StrikePrice)
                    return m.StrikePrice.CompareTo(n.StrikePrice);
                return m.PutCall.CompareTo(n.PutCall);
            });

            if (callback != null)
            {
                callback(result);
            }

            return result.Count > 0;
        }

        /// <summary>
        /// Returns the instruments of an asset, querying the vendor only on a cache miss. A cached
        /// list is returned as the same object to every caller.
        /// </summary>
        internal List<IInstrument> GetInstrumentsForAsset(string assetName)
        {
            // An empty name returns a new empty list and is neither queried nor cached.
            if (String.IsNullOrEmpty(assetName))
            {
                return new List<IInstrument>();
            }

            var list = GetCachedAssetInstruments(assetName);
            if (list != null)
                return list;

            var req = new InstrumentQuery
            {
                Exchange = assetName,
            };
            dataCache.SendToVendor(req);
            var res = req.Info;

            var result = new List<IInstrument>();
            if (res != null && res.Instruments != null)
            {
                result = BuildInstruments(res.Instruments, CancellationToken.None, true, false, InstrumentLookupMode.MODE_LOOK_FOR_OUTRIGHT).ToList();

                SelectExchanges(res);
            }

            // Empty results are cached as well, so an asset with no instruments is not queried
            // again until ClearCaches.
            CacheAssetInstruments(assetName, result);

            return result;
        }

        /// <summary>
        /// Evicts at most one oldest entry per insert once more than 500 are held: at 500 entries
        /// an insert grows the cache to 501, at 501 one is removed first, so it stays at 501. The
        /// eviction also happens when an existing key is being replaced.
        /// </summary>
        void CacheAssetInstruments(string assetName, List<IInstrument> instruments)
        {
            if (assetInstruments.Count > 500) // упрощенный алгоритм для ограничения набиаемости кэша
            {
                assetInstruments.RemoveAt(0);
            }
            assetInstruments[assetName] = instruments;
        }

        List<IInstrument> GetCachedAssetInstruments(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
                return null;

            // The OrderedDictionary indexer returns null for a missing key, and "as" gives null
            // for anything that is not a list, so both count as a miss.
            return assetInstruments[assetName] as List<IInstrument>;
        }

        /// <summary>
        /// Returns instruments matching the filter, exchanges, types and delivery, using the filter
        /// cache before asking the vendor. The callback, when given, receives the returned list.
        /// </summary>
        public List<IInstrument> LoadInstruments(System.Threading.WaitCallback callback, CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false, byte? delivery = null)
        {
            var filter = System.String.IsNullOrEmpty(filterName) ? "" : NumberFormatter.RemoveSlash(filterName);
            // With no filter, exchanges or types the method returns an empty list at once and does
            // not invoke the callback.
            if (System.String.IsNullOrEmpty(filter) && exchanges == null && instrumentTypes == null)
            {
                return new List<IInstrument>();
            }

            // The lookup uses the filter after RemoveSlash.
            InstrumentListResponse2 res = GetCachedFilterResult(filter, exchanges, instrumentTypes, OptionMasterLookupMode, delivery);
            if (res == null)
            {
                var req = new InstrumentQuery
                {
                    Filter = filter,
                    Names = exchanges,
                    InstrumentTypes = instrumentTypes,
                    IsActive = OptionMasterLookupMode,
                    Level = delivery,
                };
                dataCache.SendToVendor(req);

                res = req.Info;
                // A null response is passed on but not cached.
                CacheFilterResult(res, filterName, exchanges, instrumentTypes, OptionMasterLookupMode, delivery);
            }

            List<IInstrument> result = new List<IInstrument>();
            if (res != null && res.Instruments != null)
            {
                result = BuildInstruments(res.Instruments, cancellationToken, generateStrikes, OptionMasterLookupMode, InstrumentLookupMode.MODE_LOOK_FOR_OUTRIGHT);
            }

            if (callback != null)
            {
                callback(result);
            }

            return result;
        }

        /// <summary>
        /// Turns each vendor record into an InstrumentMessage, splits its routes into tradable and
        /// info routes, and builds instruments for each selected route: options per date and
        /// strike, option masters as one instrument per route, other types through
        /// InstrumentBuilder. Every built instrument gets the route's name, or "ROUTE_ID_" plus the
        /// id when the route is unknown.
        /// </summary>
        public List<IInstrument> BuildInstruments(List<InstrumentInfo> nfiiList, CancellationToken cancellationToken, bool generateStrikes = true, bool OptionMasterLookupMode = false, InstrumentLookupMode lookupMode = InstrumentLookupMode.MODE_LOOK_FOR_OUTRIGHT)
        {
            var result = new List<IInstrument>();
            foreach (var nfi in nfiiList)
            {
                // Vendor fields are copied into the message as they stand; the Exp2 marker is the
                // same one CreateOption gives its underlier.
                var im = new InstrumentMessage
                {
                    Name = nfi.Name,
                    TradingExchange = nfi.Exchange,
                    MarketDataExchange = nfi.Currency,
                    CountryId = nfi.LotSize,
                    InstrType = nfi.InstrumentType,
                    TypeId = nfi.Precision,
                    Id = nfi.Code,
                    TradableId = nfi.Symbol,
                    ForwardBaseInstrument = nfi.Underlying,
                    ForwardBaseInstrumentID = nfi.GroupId,
                    Exp2 = "fakeNonFixedInstrument",
                    InstrDateSettingsList = nfi.DateSettings,
                    UseOptionDescription = nfi.IsActive,
                    Descr = nfi.Description,
                };
                if (nfi.LanguageAliases != null)
                {
                    im.LanguageAliases = nfi.LanguageAliases.GetClone();
                }

                var RoutesSupported = new List<int>();
                var TradableRoutes = new List<int>();

                // A route can be both tradable and info, so it may land in both lists; routes not
                // found in the route cache land in neither.
                foreach (var route in nfi.Periods)
                {
                    var r = dataCache.RouteCache.FindRouteById(route);
                    if (r != null && r.IsTradable)
                    {
                        TradableRoutes.Add(route);
                    }

                    if (r != null && r.IsInfo)
                    {
                        RoutesSupported.Add(route);
                    }
                }

                im.TradableRoutes = new List<int>(TradableRoutes);
                im.RoutesSupported = new List<int>(RoutesSupported);

                // Only the case of exactly one tradable and one info route narrows the routes.
                // Example: Periods [1, 2] with route 1 tradable only and route 2 info only gives
                // counts 1 and 1, so route 1 is built and route 2, info but not tradable, is
                // skipped.
                var useAll = true;
                if (TradableRoutes.Count == 1 && RoutesSupported.Count == 1)
                {
                    useAll = false;
                }
                else
                {
                    useAll = true;
                }

                foreach (var route in nfi.Periods)
                {
                    var instrumentsByRoute = new List<IInstrument>();

                    var r = dataCache.RouteCache.FindRouteById(route);
                    var routeName = r != null ? r.Name : "ROUTE_ID_" + route;
                    if (useAll || r == null || !r.IsInfo || r.IsTradable)
                    {
                        if (im.InstrType == InstrumentTypeEnum.OPTIONS)
                        {
                            // In option-master mode no strikes are generated; one CachedInstrument
                            // (used here under the NumberFormatter alias) is built for the route.
                            if (OptionMasterLookupMode)
                            {
                                instrumentsByRoute.Add(new NumberFormatter(dataCache.QuoteController, dataCache, im, im.Id, route));
                            }
                            else
                            {
                                foreach (var ds in im.InstrDateSettingsList)
                                {
                                    AddOptions(instrumentsByRoute, im, ds, route, generateStrikes, cancellationToken);
                                }
                            }
                        }
                        else
                        {
                            var instrs = InstrumentBuilder.BuildInstruments(dataCache, im, route, cancellationToken, ServiceState.ay_FOR_THIS_ROUTE);

                            instrumentsByRoute.AddRange(instrs);
                        }

                        foreach (var instr in instrumentsByRoute)
                        {
                            instr.RouteName = routeName;
                        }

                        result.AddRange(instrumentsByRoute);
                    }
                }

                // Cancellation is checked after each vendor record and discards everything built
                // so far, returning an empty list.
                if (cancellationToken.IsCancellationRequested)
                {
                    result.Clear();
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the instruments whose names contain pattern, ignoring case with invariant culture.
        /// The checks are tried in order and the first that applies decides, so an earlier branch
        /// can admit or reject an instrument before the display-name match is reached.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<IInstrument> FilterByPattern(System.Collections.Generic.IEnumerable<IInstrument> unfilteredList, string pattern, System.Threading.CancellationToken cancellationToken, bool optionMasterLookupMode = false, bool generateStrikes = true, bool optionInstrumentLookupMode = false)
        {
            var res = new List<IInstrument>();
            foreach (var instr in unfilteredList)
            {
                // With strikes not generated and outside master mode, options pass without any
                // name check.
                if (!generateStrikes && !optionMasterLookupMode && instr.InstrType == InstrumentTypeEnum.OPTIONS)
                {
                    res.Add(instr);
                }
                else
                if (instr.ForwardBaseInstrument != null & optionMasterLookupMode && instr.ForwardBaseInstrument.ShortName.IndexOf(pattern, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    res.Add(instr);
                }
                else if (instr.InstrType == InstrumentTypeEnum.OPTIONS && Utils.CurrentSession == InstrumentMode.ag_EXPERT)
                {
                    if (instr.ForwardBaseInstrument != null && instr.ForwardBaseInstrument.ShortName.IndexOf(pattern, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        res.Add(instr);
                    }
                    else if (!optionInstrumentLookupMode && instr.ShortName.IndexOf(pattern, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        res.Add(instr);
                    }
                }
                else
                {
                    if (NumberFormatter.RemoveSlash(instr.DisplayName).IndexOf(pattern, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        res.Add(instr);
                    }

                    // Cancellation is checked only on the display-name branch and throws
                    // OperationCanceledException, unlike the other methods here, which return an
                    // empty list.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns null for a null filter name or a key not in the cache.
        /// </summary>
        InstrumentListResponse2 GetCachedFilterResult(string filterName, System.Collections.Generic.List<string> exchanges, System.Collections.Generic.List<InstrumentTypeEnum> instrumentTypes, bool OptionMasterLookupMode, byte? delivery)
        {
            InstrumentListResponse2 res = null;
            if (filterName != null)
                res = filterResults[BuildFilterKey(filterName, OptionMasterLookupMode, delivery, instrumentTypes, exchanges)] as InstrumentListResponse2;
            return res;
        }

        /// <summary>
        /// Asks the vendor again on every call, without the per-key request bookkeeping, and
        /// publishes a reply to this lookup's data cache; returns whether a reply arrived.
        /// </summary>
        public bool LoadInstrumentMessage(IInstrument instrument)
        {
            if (instrument == null)
            {
                return false;
            }

            if (!instrumentCache.UseRemoteLookup)
            {
                return false;
            }

            NotificationMessage req = new NotificationMessage();
            req.Body = instrument.InstrumentId;

            // The request goes through the instrument's own data cache, not the one held by this
            // lookup.
            instrument.DataCache.SendToVendor(req);

            InstrumentMessage instrumentMessage = req.SourceMessage as InstrumentMessage;
            if (instrumentMessage == null)
            {
                return false;
            }

            dataCache.newMessage(dataCache, instrumentMessage);
            return true;
        }

        /// <summary>
        /// Requests the yield rate for the instrument and stores it on the instrument when the
        /// vendor returns one; returns false on a null instrument or no value.
        /// </summary>
        public bool LoadYieldRate(IInstrument instrument)
        {
            if (instrument == null)
            {
                return false;
            }

            var req = new ValueRecord();
            // Convert.ToInt32 throws FormatException when the instrument id is not numeric.
            req.Number = System.Convert.ToInt32(instrument.InstrumentId);
            var route = dataCache.RouteCache.FindRouteByName(instrument.RouteName);
            if (route != null)
            {
                req.OptionalNumber = route.QuoteRouteId;
            }
            instrument.DataCache.SendToVendor(req);
            // OptionalRatio is read after the send; null means no yield rate was returned.
            if (req.OptionalRatio == null)
            {
                return false;
            }

            float y = req.OptionalRatio.Value;
            instrument.YieldRate = y;
            return true;
        }

        /// <summary>
        /// Returns null when there is no vendor stream or the reply is not an
        /// InstrumentListResponse.
        /// </summary>
        public InstrumentListResponse LoadQuoteInfo(IInstrument instrument)
        {
            if (dataCache.VendorStream == null)
            {
                return null;
            }

            var req = new LevelMessage();
            int id;
            // A non-numeric instrument id leaves Level at its default and the request is still
            // sent.
            if (int.TryParse(instrument.InstrumentId, out id))
                req.Level = id;

            dataCache.SendVendorMessage(req);
            var res = req.SourceMessage as InstrumentListResponse;

            if (res != null)
            {
                return res;
            }
            return null;
        }

        /// <summary>
        /// Returns a new empty list on each call; the parameter is not read.
        /// </summary>
        public System.Collections.Generic.List<IInstrument> GetDefaultInstruments(MarketDataSource param)
        {
            return new System.Collections.Generic.List<IInstrument>();
        }

        public System.Collections.Generic.List<IInstrument> GetFallbackInstruments(MarketDataSource param)
        {
            return new System.Collections.Generic.List<IInstrument>();
        }

        /// <summary>
        /// Runs ResolveDescription on a task from the default task factory, so a wait in
        /// BeginRequest blocks that worker thread and not the caller.
        /// </summary>
        internal System.Threading.Tasks.Task<IInstrument> FindInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
        {
            return System.Threading.Tasks.Task<IInstrument>.Factory.StartNew(() =>
            {
                return ResolveDescription(instrumentDescription);
            });
        }

        /// <summary>
        /// Hands the exchange to the data cache.
        /// </summary>
        void SelectExchange(string exchange)
        {
            dataCache.SelectExchange(exchange);
        }

        /// <summary>
        /// Request bookkeeping per lookup kind, keyed by name or id text; each dictionary is its
        /// own lock, and its entries serve as monitors for in-flight requests.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, CacheEntry> nameRequests = new System.Collections.Generic.Dictionary<string, CacheEntry>();
        readonly System.Collections.Generic.Dictionary<string, CacheEntry> tradableIdRequests = new System.Collections.Generic.Dictionary<string, CacheEntry>();
        readonly System.Collections.Generic.Dictionary<string, CacheEntry> instrumentIdRequests = new System.Collections.Generic.Dictionary<string, CacheEntry>();
        /// <summary>
        /// Vendor list responses keyed by BuildFilterKey, in insertion order, capped at 400.
        /// </summary>
        readonly System.Collections.Specialized.OrderedDictionary filterResults = new System.Collections.Specialized.OrderedDictionary();
        /// <summary>
        /// Built instrument lists keyed by asset name, in insertion order, trimmed by
        /// CacheAssetInstruments.
        /// </summary>
        readonly System.Collections.Specialized.OrderedDictionary assetInstruments = new System.Collections.Specialized.OrderedDictionary();
        readonly DataCache2 dataCache;
        readonly App.DataSource.InstrumentCache instrumentCache;
        const int MaxAssetCacheSize = 500;
    }

    /// <summary>
    /// Result is null while a request is in flight, true when it found an instrument and false when
    /// it failed. The object itself is the monitor that waiting threads block on.
    /// </summary>
    class CacheEntry
    {
        internal CacheEntry()
        {
            Result = null;
        }

        /// <summary>
        /// Used by CompleteRequest to store a finished result when no in-flight entry exists for
        /// the key.
        /// </summary>
        internal CacheEntry(bool result)
        {
            Result = result;
        }

        internal bool? Result = null;
    }
}
