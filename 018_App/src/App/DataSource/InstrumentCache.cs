/*
 * Holds the loaded instruments in five concurrent indexes (by tradable id and route, and by
 * instrument id, route, session and quote data source, each nested down to the tradable id) and
 * answers lookups from them. When UseRemoteLookup is on and the data cache is ready, several
 * lookups fall back to the instrument lookup. Instrument messages enter through
 * CreateInstrumentFromMessage, which builds instruments for each route of the message and passes
 * each to ApplyMessageToRoute. There RegisterInstrument either adds a new instance to each index
 * that applies, or leaves the indexes alone so the instance already held for that tradable id and
 * route is updated from the message. Session, route and yield messages later change the indexed
 * instruments in place. New instruments are announced through InstrumentsBatchUpdated and changed
 * ones through InstrumentUpdated, and a sorted snapshot of all visible instruments is dropped on
 * each registration or Reset and rebuilt on the next GetAllInstruments call.
 */
using PortfolioLookup = App.DataSource.IInstrumentRegistry;
using NumberFormatter = Trading.Orders.CachedInstrument;
using App.Messages;
using Charting;
using SymbolOptions;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using OrderTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.ui;
using com.TalnoNor.Trading.util;
using InstrumentBuilding;
using Trading.CustomLists;
using Trading.Routing;
using RouteProvider = RouteCaches.RouteCache;
using App.Alerts;
using LorbeVik.Protocol.Instruments;
using System.Collections;

namespace App.DataSource
{
    using Session = com.TalnoNor.Trading.cache.Session;
    public partial class InstrumentCache : InstrumentCacheBase, IInstrumentProvider
    {
        /// <summary>
        /// Route id, then tradable id, to instrument; filled by RegisterInstrument and read by
        /// ApplyRouteInfo and ApplyRouteUpdate to push route data onto every instrument of a route.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>> instrumentsByRoute =
            new ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>();

        /// <summary>
        /// Tradable id, then route id, to instrument: the primary index. RegisterInstrument treats
        /// an existing entry here as "already registered", and GetAllInstruments, Reset and
        /// DisposeAll enumerate it.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, IInstrument>> instrumentsByTradableId =
            new ConcurrentDictionary<string, ConcurrentDictionary<int, IInstrument>>();

        /// <summary>
        /// Instrument id, then route id, then tradable id, to instrument, so one instrument id can
        /// map to many tradables (for example the contracts of one series) on each route.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>> instrumentsById =
            new ConcurrentDictionary<string, ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>>();

        /// <summary>
        /// Trading session id of the message, then route id, then tradable id, to instrument; used
        /// by ProcessTradeSessionSwitch and ApplySession.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>> instrumentsBySession =
            new ConcurrentDictionary<int, ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>>();

        /// <summary>
        /// Quote route id, then the data source tradable id, then the instrument's own tradable id,
        /// to instrument: the instruments whose quotes come from that route and tradable. Only
        /// filled when the message names a data source.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, ConcurrentDictionary<string, IInstrument>>> instrumentsByDataSource =
            new ConcurrentDictionary<int, ConcurrentDictionary<string, ConcurrentDictionary<string, IInstrument>>>();

        /// <summary>
        /// Distinct exchange names seen in registered messages; RegisterExchange skips duplicates
        /// and Reset drains it.
        /// </summary>
        private readonly ConcurrentBag<string> exchanges = new ConcurrentBag<string>();

        private readonly InstrumentLookup instrumentLookup;
        private readonly global::InstrumentBuilding.InstrumentCache optionLookup;
        private readonly DataCache2 dataCache;

        private readonly CustomListCache storedData = new CustomListCache();

        /// <summary>
        /// Set internally; switches several lookups between cache-only and cache-plus-remote
        /// behaviour.
        /// </summary>
        private bool useRemoteLookup;
        /// <summary>
        /// Cleared by RegisterInstrument and Reset; while true, GetAllInstruments hands out copies
        /// of allInstruments instead of rebuilding it.
        /// </summary>
        private bool allInstrumentsValid;
        private List<IInstrument> allInstruments;

        internal CustomListCache StoredData => storedData;

        internal global::InstrumentBuilding.InstrumentCache OptionLookup => optionLookup;

        public event InstrumentEventHandler InstrumentUpdated;

        // The name the instrument details panel subscribes by (InstrumentUpdated).
        public event InstrumentEventHandler OnUpdateInstrumentEvent
        {
            add { InstrumentUpdated += value; }
            remove { InstrumentUpdated -= value; }
        }

        public event InstrumentsEventHandler InstrumentsBatchUpdated;

        // IInstrumentProvider under the names the provider gives these lookups (see
        // InstrumentLookupAggregator, which calls them so).
        public event InstrumentsEventHandler InstrumentChanged
        {
            add { InstrumentsBatchUpdated += value; }
            remove { InstrumentsBatchUpdated -= value; }
        }

        /// <summary>
        /// Mirrors the data cache's readiness; RaiseInstrumentUpdated and the remote fallbacks also
        /// wait for it.
        /// </summary>
        public bool IsLoaded => dataCache.IsReady;

        /// <summary>
        /// Null unless the trade connection's portfolio store is an InstrumentLookupAggregator, in
        /// which case its local instruments are exposed.
        /// </summary>
        IInstrumentRegistry IInstrumentProvider.InstrumentCache => (dataCache.TradeConnection?.PortfolioStore as InstrumentLookupAggregator)?.LocalInstruments;

        /// <summary>
        /// These members map the IInstrumentProvider names onto this cache's methods.
        /// FindInstrumentsByQuery goes to the future chain and GetInstrumentsByQuery to the option
        /// chain.
        /// </summary>
        public Task<IInstrument> FindInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription) => GetInstrumentAsync(instrumentDescription);

        public IInstrument GetInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription) => FindLoadedInstrument(instrumentDescription);

        public IInstrument GetInstrumentByTradableId(long tradableID, int routeID) => GetInstrumentByIds(tradableID, routeID);

        public List<IInstrument> FindInstrumentsByQuery(MarketDataSource param) => GetFutureChain(param);

        public List<IInstrument> GetInstrumentsByQuery(MarketDataSource param) => GetOptionChain(param);

        public bool LoadOptionChain(Action<List<IInstrument>> callback, long contractID, IInstrument baseOptInstrument) => RequestOptionContracts(callback, contractID, baseOptInstrument);

        /// <summary>
        /// True for the placeholder of an option series whose strikes are loaded on demand.
        /// </summary>
        public bool IsNonFixed(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
        {
            IInstrument instrument = instrumentDescription != null ? FindCachedInstrument(instrumentDescription) : null;
            return instrument != null && instrument.Exp2 == global::Trading.Orders.CachedInstrument.FakeNonFixedInstrumentName;
        }

        /// <summary>
        /// optionLookup and instrumentLookup both receive this cache, so they can register and read
        /// instruments through it.
        /// </summary>
        public InstrumentCache(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
            optionLookup = new global::InstrumentBuilding.InstrumentCache(dataCache, this);
            instrumentLookup = new InstrumentLookup(dataCache, this);
        }

	/// <summary>
	/// Same search order as FindLoadedInstrument, but a cache miss with remote lookup active
	/// returns the instrument lookup's pending task directly, so the continuous-contract fallback
	/// is skipped on that path.
	/// </summary>
	public Task<IInstrument> LookupInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
	{
	    if (instrumentDescription == null)
	        return Task.FromResult<IInstrument>(null);

	    // Fast path - check loaded instruments first (no network request)
	    IInstrument instr = FindCachedInstrument(instrumentDescription);
	    
	    if (instr == null && UseRemoteLookup && dataCache.IsReady)
	    {
	        return instrumentLookup.FindInstrumentAsync(instrumentDescription);
	    }

	    // A continuous tradable id is not stored per contract, so the first instrument of the same
	    // instrument id flagged as a continuous contract stands in for it.
	    if (instr == null && LorbeVik.Cache.Instruments.InstrumentDescription.IsContiniousTradableId(instrumentDescription.TradableId))
	    {
	        //try to find instrument by continious id in cache
	        instr = GetInstrumentsById(instrumentDescription.InstrumentId).FirstOrDefault(instr3 => instr3.IsContiniousContract);
	    }

	    return Task.FromResult(instr);
	}	
	/// <summary>
	/// Widest synchronous search: the exact tradable id and route (via FindLoadedInstrument), then
	/// any visible instrument with that tradable id on any route, then a lookup by instrument name
	/// when the description carries one.
	/// </summary>
	public IInstrument FindInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return null;
			}

			IInstrument instrument = FindLoadedInstrument(instrumentDescription);
			if (instrument != null)
			{
				return instrument;
			}

			ConcurrentDictionary<int, IInstrument> value;
			if (instrumentsByTradableId.TryGetValue(instrumentDescription.TradableId, out value))
			{
				// The route entries are enumerated in the concurrent dictionary's order, so when
				// several routes hold the tradable id, which one comes first is not fixed.
				var instrumentsList = value.Values.ToList().Where(x => !x.InvisibleByUpdateHideRouteMode).ToList();
				if (instrumentsList.Count > 0)
				{
					return instrumentsList[0];
				}
			}

			if (!string.IsNullOrEmpty(instrumentDescription.InstrumentName))
			{
				return GetInstrumentByName(instrumentDescription.InstrumentName);
			}

			return null;
		}	
	/// <summary>
	/// The work runs synchronously on the calling thread; the task is already complete when
	/// returned.
	/// </summary>
	public Task<IInstrument> GetInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return Task.FromResult<IInstrument>(null);
			}

			return Task.FromResult(FindInstrument(instrumentDescription));
		}	
	public IInstrument FindLoadedInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return null;
			}

			//try to get cached instrument
			IInstrument instr = FindCachedInstrument(instrumentDescription);
			if (instr == null && UseRemoteLookup && dataCache.IsReady)
			{
				instr = instrumentLookup.ResolveDescription(instrumentDescription);
			}

			if (instr == null && LorbeVik.Cache.Instruments.InstrumentDescription.IsContiniousTradableId(instrumentDescription.TradableId))
			{
				//try to find instrument by continious id in cache
                instr = GetInstrumentsById(instrumentDescription.InstrumentId).FirstOrDefault(instr3 => instr3.IsContiniousContract);
			}
			return instr;
		}
        /// <summary>
        /// The description must not be null (its type is read first); callers above check it.
        /// Portfolios are served by the portfolio lookup, never by the local indexes.
        /// </summary>
        internal IInstrument FindCachedInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription.InstrumentType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.PORTFOLIO)
			{
				return PortfolioCache.FindByDescription(instrumentDescription);
			}

			if (instrumentDescription.TradableId == null)
			{
				return null;
			}

			ConcurrentDictionary<int, IInstrument> value;
			if (instrumentsByTradableId.TryGetValue(instrumentDescription.TradableId, out value))
			{
				IInstrument value2;
				if (value.TryGetValue(instrumentDescription.RouteId, out value2))
				{
					return value2;
				}

				// When Utils.IsLocked is set and the requested route has no entry, an entry stored
				// under route -200 for the same tradable id is returned instead.
				if (Utils.IsLocked && value.TryGetValue(-200, out var value3))
				{
					return value3;
				}
			}

			return null;
        }

	/// <summary>
	/// Options and forwards are left out unless their flag is set in the requested type; other
	/// types always pass. Null and hidden instruments are skipped.
	/// </summary>
	public List<IInstrument> GetInstrumentsByType(SymbolOptions2 lookupInstrumentType)
	{
	    bool includeOptions = lookupInstrumentType.HasFlag(SymbolOptions2.Options);
	    bool includeForwards = lookupInstrumentType.HasFlag(SymbolOptions2.Forwards);

	    var listInstruments = new List<IInstrument>();

	    foreach(var instrument in GetAllInstruments())
	    {
		    if ((instrument != null) && (!instrument.InvisibleByUpdateHideRouteMode))
		    {
			    if ((includeOptions || (instrument.InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS)) && 
				    (includeForwards || (instrument.InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD)))
			    listInstruments.Add(instrument);
		    }
	    }

	    return listInstruments;
	}	

	/// <summary>
	/// The instrument of the description, else the default instrument, else the first one the cache holds (null only
	/// when it holds none).
	/// </summary>
	public IInstrument GetByDescriptionOrDefault(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription) =>
		FindInstrument(instrumentDescription) ?? FindInstrument(LorbeVik.Cache.Instruments.InstrumentDescription.DefaultInstrumentDescription) ?? GetAllInstruments().FirstOrDefault(i => i != null && !i.InvisibleByUpdateHideRouteMode);

	/// <summary>
	/// The setter is internal, so only code in this assembly can switch between local and remote
	/// search.
	/// </summary>
	public bool UseRemoteLookup
	    {
		    get
		    {
			    return useRemoteLookup;
		    }
		    internal set
		    {
			    useRemoteLookup = value;
		    }
	    }	
	/// <summary>
	/// The callback receives the option contracts; the return value is the instrument lookup's
	/// result for the request.
	/// </summary>
	public bool RequestOptionContracts(Action<List<IInstrument>> callback, long contractID, IInstrument baseOptInstrument)
		{
			return instrumentLookup.GetOptionsForContract(callback, contractID, baseOptInstrument);
		}	
	public List<IInstrument> GetOptionChain(MarketDataSource param)
		{
			return instrumentLookup.GetDefaultInstruments(param);
		}	
	public List<IInstrument> GetFutureChain(MarketDataSource param)
		{
			return instrumentLookup.GetFallbackInstruments(param);
		}	
	/// <summary>
	/// Passes every filter straight to the instrument lookup; the callback and token govern that
	/// lookup's own asynchronous work.
	/// </summary>
	public List<IInstrument> SearchInstruments(WaitCallback callback, CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null, List<LorbeVik.Cache.Instruments.InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false, byte? delivery = null)
		{
			return instrumentLookup.LoadInstruments(callback, cancellationToken, filterName, exchanges, instrumentTypes, generateStrikes, OptionMasterLookupMode, delivery);
		}
		public delegate void InstrumentBarHandler(DataCache2 dCach, string instrument);	
	public List<IInstrument> GetInstrumentsByAsset(string assetName)
		{
			return instrumentLookup.GetInstrumentsForAsset(assetName);
		}	
	public IInstrument GetInstrumentByName(string instrumentName, bool useDisplayName = false)
		{
			return instrumentLookup.FindInstrumentByName(instrumentName, useDisplayName);
		}	
	/// <summary>
	/// The local index is checked first by the id's decimal text, for example 1234 on route 5 reads
	/// instrumentsByTradableId["1234"][5]; on a miss the instrument lookup is asked whether or not
	/// remote lookup is on.
	/// </summary>
	public IInstrument GetInstrumentByIds(long tradableID, int routeID)
		{
			IInstrument instrument = GetInstrumentByTradableRoute(tradableID.ToString(), routeID);
			return instrument ?? instrumentLookup.FindInstrumentByTradableId(tradableID, routeID);
		}	
	/// <summary>
	/// Returns every route's instrument for the tradable id. Only with remote lookup on and an
	/// empty cache does it parse the id and ask for it; a non-numeric id then yields an empty list.
	/// </summary>
	public List<IInstrument> GetInstrumentsByTradableId(string tradableID)
	{
	    List<IInstrument> instruments = GetCachedInstrumentsByTradableId(tradableID);
	    if (instruments.Count > 0 || !UseRemoteLookup)
	    {
		    return instruments;
	    }

	    if (!long.TryParse(tradableID, out var id)) return new List<IInstrument>();
	    
	    // The cache is read again after the fetch, so the result holds whatever that call has
	    // registered by the time it returns.
	    instrumentLookup.FetchByTradableId(id);
	    return GetCachedInstrumentsByTradableId(tradableID);
	    
	}	
	/// <summary>
	/// Remote mode searches the server across the listed types and keeps only results that resolve
	/// to a loaded instrument, then sorts them; local mode matches the pattern case-insensitively
	/// against display names of the cached snapshot.
	/// </summary>
	public List<IInstrument> FilterInstrumentsByPattern(string pattern)
		{
			var instrumentCandidates = new List<IInstrument>();
			if (string.IsNullOrEmpty(pattern))
			{
				return instrumentCandidates;
			}

			if (UseRemoteLookup)
			{
				var typesList = new List<LorbeVik.Cache.Instruments.InstrumentTypeEnum>
					{
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD_INDEX,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.INDICES,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.CRYPTO_CCY,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.SPREADBET,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD_FUTURES,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.BOND,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.ETF,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.TBILL,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.SPOT,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.CORPORATE,
						LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS
					};

					// No callback, no cancellation, strikes generated, option-master mode off, no
					// delivery filter.
					foreach (var instrumentMess in SearchInstruments(null, CancellationToken.None, pattern, null, typesList, true, false, null))
					{
						var instr = FindLoadedInstrument(instrumentMess.InstrumentDescription);
						if (instr != null)
						instrumentCandidates.Add(instr);
					}

				// SortInstruments also removes hidden instruments and those whose group matches no
				// instrument type, so fewer may come back than were found.
				instrumentCandidates = SortInstruments(instrumentCandidates);
			}
			else
			{
				string patternUpper = pattern.ToUpper();

				foreach(var instrument in GetAllInstruments())
				{
					if (instrument.DisplayName.ToUpper().Contains(patternUpper))
						instrumentCandidates.Add(instrument);
				}
			}
			return instrumentCandidates;
		}	
	public InstrumentListResponse GetInstrumentTradingRules(IInstrument instrument)
		{
			return instrumentLookup.LoadQuoteInfo(instrument);
		}	
	/// <summary>
	/// The route-level dictionaries are copied into a list before flattening, so the walk runs over
	/// a snapshot of the routes present at that moment.
	/// </summary>
	public List<IInstrument> GetInstrumentsBySession(int sessionId)
		{
			var instruments = new List<IInstrument>();
			if (!instrumentsBySession.TryGetValue(sessionId, out var value))
				return instruments;
				
			List<ConcurrentDictionary<string, IInstrument>> dict = new List<ConcurrentDictionary<string, IInstrument>>(value.Values);
			foreach (var val in dict)
				instruments.AddRange(val.Values);
			return instruments;
		}	
	/// <summary>
	/// Builds the snapshot by flattening the tradable-id index and sorting it, then caches it until
	/// the next registration or Reset. The cached path returns a fresh copy of that snapshot.
	/// </summary>
	public List<IInstrument> GetAllInstruments()
	    {
		    if (allInstrumentsValid)
		    {
			    return new List<IInstrument>(allInstruments);
		    }

		    var instLstAll = new List<IInstrument>();

		    var dict = new List<ConcurrentDictionary<int, IInstrument>>(instrumentsByTradableId.Values);
		    foreach (var val in dict)
			    instLstAll.AddRange(val.Values);

		    List<IInstrument> instLstFiltered = SortInstruments(instLstAll);
		    allInstruments = instLstFiltered;
		    allInstrumentsValid = true;
		    return instLstFiltered;
	    }
	/// <summary>
	/// Groups visible instruments by GroupId and sorts each group with GenericInstrumentComparer.
	/// Groups are then emitted in the order of the data cache's instrument types. For example,
	/// groups 3 and 7 with types ordered 7, 3, 5 give group 7's instruments first, then group 3's;
	/// type 5 contributes nothing.
	/// </summary>
	private List<IInstrument> SortInstruments(List<IInstrument> unsortedInstrumentsList)
	    {
		    var instrumentGroups = new Dictionary<int, List<IInstrument>>();
		    _ = dataCache.RouteCache.Routes.Count;

		    foreach (var instr in unsortedInstrumentsList)
		    {
			    if (instr.InvisibleByUpdateHideRouteMode)
				    continue;
			    List<IInstrument> instrumentGroup;
			    if (!instrumentGroups.TryGetValue(instr.GroupId, out instrumentGroup))
			    {
				    instrumentGroups[instr.GroupId] = instrumentGroup = new List<IInstrument>();
			    }

			    instrumentGroup.Add(instr);
		    }

		    foreach (var groupInstruments in instrumentGroups.Values)
		    {
			    groupInstruments.Sort(new GenericInstrumentComparer());
		    }

		    var instrumentTypes = new List<InstrumentType>(dataCache.InstrumentTypeCache.InstrumentTypes);
		    var sortedInstrument = new List<IInstrument>();

		    // An instrument whose GroupId matches no instrument type's GroupId never reaches the
		    // result.
		    for (int i = 0; i < instrumentTypes.Count; i++)
		    {
			    List<IInstrument> groupInstruments;
			    if (instrumentGroups.TryGetValue(instrumentTypes[i].GroupId, out groupInstruments))
				    sortedInstrument.AddRange(groupInstruments);
		    }

		    return sortedInstrument;
	    }	
	public PortfolioLookup PortfolioCache => dataCache?.TradeConnection?.PortfolioLookup;	

	/// <summary>
	/// Returns non-futures' own description. For futures it looks up the tradable id with a "-"
	/// prefix on the same route, for example "456" becomes "-456", and returns null when no such
	/// instrument is cached.
	/// </summary>
	public LorbeVik.Cache.Instruments.InstrumentDescription GetUnderlyingDescription(IInstrument underlier)
		{
			if (underlier == null)
				return null;

			var underlierInstrument = underlier?.InstrumentDescription;
			
			if (underlier.InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES)
			{
				return underlierInstrument;
			}
			IInstrument batchInstrOpt = GetInstrumentByTradableRoute("-" + underlierInstrument.TradableId, underlier.RouteId);
			return batchInstrOpt?.InstrumentDescription;
		}	

	/// <summary>
	/// The instruments of the id; when none is loaded yet they are asked from the server on each
	/// route until one answers.
	/// </summary>
	public List<IInstrument> GetNonFixedInstrumentsByInstrumentId(string instrumentID)
		{
			List<IInstrument> list = GetInstrumentsById(instrumentID);
			if (list.Count > 0 || dataCache.RouteCache == null)
				return list;
			foreach (Route route in dataCache.RouteCache.Routes)
			{
				// The routes are tried in order and the loop stops at the first one for which the
				// instrument id resolves; the index is then read again.
				if (instrumentLookup.ResolveInstrumentId(instrumentID, route.RouteId) != null)
					break;
			}
			return GetInstrumentsById(instrumentID);
		}

	/// <summary>
	/// Exact index lookup only: no remote fallback and no name search.
	/// </summary>
	public IInstrument FindInstrument(string tradableID, int routeID) => GetInstrumentByTradableRoute(tradableID, routeID);

	public IInstrument this[InstrumentDescription instrumentDescription] => FindLoadedInstrument(instrumentDescription);

	/// <summary>The instrument of this name (null when none is loaded).</summary>
	public IInstrument this[string instrumentName] => GetInstrumentByName(instrumentName);

	/// <summary>
	/// The key of the continuous contract that stands for the instrument's series (on its route).
	/// </summary>
	public InstrumentDescription GetContinuousContractDescription(IInstrument instrument)
	{
		return GetInstrumentByTradableRoute(instrument.InstrumentDescription.GetContiniousTradableId(), instrument.RouteId)?.InstrumentDescription;
	}

	/// <summary>
	/// The instrument of a tradable id on a route; else one of that id whose quotes come from the route, else
	/// any of that id.
	/// </summary>
	public IInstrument GetBestMatchNonFixedInstrumentByTradableId(long tradableID, int routeID)
	{
		IInstrument instrument = GetInstrumentByIds(tradableID, routeID);
		if (instrument != null)
			return instrument;
		List<IInstrument> instruments = GetInstrumentsByTradableId(tradableID.ToString());
		return instruments.FirstOrDefault(i => i.QuoteRouteId == routeID) ?? instruments.FirstOrDefault();
	}

	/// <summary>The cached instruments whose display name contains the text (case-insensitive); none for an empty text.</summary>
	public List<IInstrument> GetInstrumentsByDisplayName(string pattern)
	{
		if (string.IsNullOrEmpty(pattern))
			return new List<IInstrument>();
		string upper = pattern.ToUpper();
		return GetAllInstruments().Where(i => i.DisplayName != null && i.DisplayName.ToUpper().Contains(upper)).ToList();
	}

	/// <summary>
	/// The instruments of each tradable id (GetNonFixedInstrumentsByTradableID), keyed by the id, looked
	/// up on a worker task that stops when the token is cancelled.
	/// </summary>
	public Task<Dictionary<string, List<IInstrument>>> GetNonFixedInstrumentsByTradableIDsAsync(List<string> tradableIds, CancellationToken token)
	{
		// The token both prevents the task from starting and is checked before each id, so
		// cancellation ends the task as cancelled with the ids done so far discarded.
		return Task.Run(() =>
		{
			var result = new Dictionary<string, List<IInstrument>>();
			foreach (string tradableId in tradableIds)
			{
				token.ThrowIfCancellationRequested();
				// Null ids are skipped, and a repeated id is looked up only once.
				if (tradableId == null || result.ContainsKey(tradableId))
					continue;
				result[tradableId] = GetInstrumentsByTradableId(tradableId);
			}
			return result;
		}, token);
	}

	/// <summary>
	/// Candidates come from the instrument id on the given route, or on any route when that route
	/// holds none.
	/// </summary>
	public IInstrument FindInstrumentForUnderlier(string instrumentID, int routeID, string underlierTradableID)
		{
			List<IInstrument> instrList = GetInstrumentsByIdRoute(instrumentID, routeID);
			if (instrList.Count == 0)
			{
				instrList = GetInstrumentsById(instrumentID);
			}

			if (instrList.Count == 0)
			{
				return null;
			}

			// When an underlier tradable id is given, only non-continuous candidates with that
			// exact tradable id remain, and none matching means null rather than a looser pick.
			if (!string.IsNullOrEmpty(underlierTradableID))
			{
				instrList = instrList.Where(i => i.TradableId == underlierTradableID && !i.IsContiniousContract).ToList();
				if (instrList.Count == 0)
				{
					return null;
				}
			}

			if (instrList.Count == 1)
			{
				return instrList[0];
			}

			// With several candidates, a non-continuous instrument on a tradable route is
			// preferred, else the first candidate.
			return instrList.FirstOrDefault(i => i.RouteIsTradable && !i.IsContiniousContract) ?? instrList.First();
		}	
	public IInstrument GetInstrumentByTradableRoute(string tradableID, int routeID)
		{
			if (instrumentsByTradableId.TryGetValue(tradableID, out ConcurrentDictionary<int, IInstrument> value) && value.TryGetValue(routeID, out IInstrument value2))
			{
				return value2;
			}

			return null;
		}	
	/// <summary>
	/// Looks up the instrumentsByDataSource index, keyed by the quote route and the data source
	/// tradable id, not the instruments' own route.
	/// </summary>
	public List<IInstrument> GetInstrumentsByDataSource(string tradableID, int routeID)
		{
			if (instrumentsByDataSource.TryGetValue(routeID, out var value) && value.TryGetValue(tradableID, out var value2))
			{
				return new List<IInstrument>(value2.Values);
			}

			return new List<IInstrument>();
		}	
	public List<IInstrument> GetInstrumentsForDataSourceRoute(int routeID)
		{
			if (!instrumentsByDataSource.TryGetValue(routeID, out var value))
			{
				return new List<IInstrument>();
			}

			var instruments = new List<IInstrument>();

			List<ConcurrentDictionary<string, IInstrument>> dict = new List<ConcurrentDictionary<string, IInstrument>>(value.Values);
			foreach (var val in dict)
				instruments.AddRange(val.Values);

			return instruments;
		}	
	/// <summary>
	/// Uses the index's route key; GetInstrumentsByIdAndRoute filters by each instrument's RouteId
	/// property instead.
	/// </summary>
	private List<IInstrument> GetInstrumentsByIdRoute(string instrumentId, int routeId)
	    {
		    if (instrumentsById.TryGetValue(instrumentId, out var value) && value.TryGetValue(routeId, out var value2))
		    {
			    return new List<IInstrument>(value2.Values);
		    }

		    return new List<IInstrument>();
	    }	
	public List<IInstrument> GetInstrumentsById(string instrumentID)
		{
			var instruments = new List<IInstrument>();

			if(!instrumentsById.TryGetValue(instrumentID, out var value))
				return instruments;

			List<ConcurrentDictionary<string, IInstrument>> dict = new List<ConcurrentDictionary<string, IInstrument>>(value.Values);
				foreach (var val in dict)
					instruments.AddRange(val.Values);
					
			return instruments;
		}	
	public List<IInstrument> GetInstrumentsByIdAndRoute(string instrumentID, int routeID)
		{
			var instruments = new List<IInstrument>();
			foreach (IInstrument item in GetInstrumentsById(instrumentID))
			{
				if (item.RouteId == routeID)
				{
					instruments.Add(item);
				}
			}

			return instruments;
		}	
	/// <summary>
	/// The strikes of an option class on its route (its real option instruments), of one contract of
	/// the underlier when contractTradableId is given.
	/// </summary>
	public List<IInstrument> GetStrikes(string optionInstrumentId, int optionRouteId, string contractTradableId = null)
		{
			// Keeps entries whose OptionType is None while their type is OPTIONS.
			IEnumerable<IInstrument> items = from ins in GetInstrumentsByIdAndRoute(optionInstrumentId, optionRouteId)
											 where ins.OptionType == OptionTypeEnum.None && ins.InstrType == InstrumentTypeEnum.OPTIONS
											 select ins;
			if (!string.IsNullOrEmpty(contractTradableId))
			{
				// Narrows to strikes whose forward base instrument has the given contract tradable
				// id; a null base drops the strike.
				items = from ins in items
						where ins.ForwardBaseInstrument?.TradableId == contractTradableId
						select ins;
			}
			return items.ToList();
		}
	/// <summary>
	/// Cache only, never remote; an unknown id gives an empty list.
	/// </summary>
	public List<IInstrument> GetCachedInstrumentsByTradableId(string tradableID)
	{
	    if (!instrumentsByTradableId.TryGetValue(tradableID, out var value)) return new List<IInstrument>();

	    var instruments = new List<IInstrument>(value.Values);
	    return instruments;
	}
	private List<IInstrument> GetInstrumentsByRoute(int routeId)
	    {
		    if (instrumentsByRoute.TryGetValue(routeId, out var value))
		    {
			    return new List<IInstrument>(value.Values);
		    }

		    return new List<IInstrument>();
	    }	
	/// <summary>
	/// Raised with the data cache as sender, and suppressed entirely until the data cache is ready.
	/// </summary>
	public void RaiseInstrumentUpdated(IInstrument instr)
		{
			if (InstrumentUpdated != null && dataCache.IsReady)
			{
				InstrumentUpdated(dataCache, instr);
			}
		}	
	public bool RequestYieldRate(IInstrument instrument)
		{
			return instrumentLookup.LoadYieldRate(instrument);
		}	
	public bool IsInstrumentAvailable(IInstrument instrument)
		{
			return instrumentLookup.LoadInstrumentMessage(instrument);
		}	
	public List<string> GetExchanges()
		{
			return exchanges.ToList();

		}	
	/// <summary>
	/// Scans rows of name/value cells for "tradableid" and "routeid", matching names in any case. A
	/// later row overrides an earlier one. For example, rows TradableId=123 and RouteId=5 look up
	/// "123" on route 5; a missing or non-integer route id leaves the result null.
	/// </summary>
	public void ParseInstrumentFromRows(string[][] data, out IInstrument instrument)
		{
			instrument = null;
			if (data == null)
			{
				return;
			}

			try
			{
				string tradableID = string.Empty;
				string input = string.Empty;
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i][0].ToLower() == "tradableid")
					{
						tradableID = data[i][1];
					}
					else if (data[i][0].ToLower() == "routeid")
					{
						input = data[i][1];
					}
				}

				if (!string.IsNullOrEmpty(tradableID) && int.TryParse(input, out var result))
				{
					instrument = GetInstrumentByTradableRoute(tradableID, result);
				}
			}
			catch (Exception ex)
			{
				// Any exception while reading the rows, such as a row with fewer than two cells,
				// is logged and leaves the output null.
				Utils.LogException(ex);
			}
		}	
	/// <summary>
	/// The remote resolve runs only when the instrument id is not yet indexed; the instance
	/// returned comes from the option lookup, not from these indexes.
	/// </summary>
	public IInstrument GetOptionInstrument(string instrumentID, int routeID)
		{
			if (!instrumentsById.TryGetValue(instrumentID, out var _) && instrumentLookup.ResolveInstrumentId(instrumentID, routeID) == null)
			{
				return null;
			}
			return OptionLookup.GetInstrument(instrumentID, routeID);
		}	
	/// <summary>
	/// The option lookup's instrument for the description (the option root the lookup builds from
	/// the instrument message; see GetOptionInstrument), null when it has none. The option lookup is
	/// filled as instruments load, so the task is complete at once.
	/// </summary>
	public Task<IInstrument> GetOptionInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription)
		{
			return Task.FromResult(instrumentDescription == null ? null : GetOptionInstrument(instrumentDescription.InstrumentId, instrumentDescription.RouteId));
		}	
	public List<IInstrument> GetAllOptionInstruments()
		{
			return OptionLookup.GetAllVisible();
		}	
	/// <summary>
	/// Remote mode searches options by the underlier's source name (short name when that is empty)
	/// in option-master mode without generating strikes. Local mode asks the option lookup for the
	/// underlier's forwards.
	/// </summary>
	public List<IInstrument> GetOptionsForUnderlier(IInstrument underlierInstrument)
		{
			if (underlierInstrument == null)
			{
				return new List<IInstrument>();
			}

			if (UseRemoteLookup)
			{
				var instruments = new List<IInstrument>();
				var symbolUnderlier = !string.IsNullOrEmpty(underlierInstrument.SourceName) ? underlierInstrument.SourceName : underlierInstrument.ShortName;

				foreach (var instr in SearchInstruments(null, CancellationToken.None, symbolUnderlier, null, new List<LorbeVik.Cache.Instruments.InstrumentTypeEnum> { LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS}, false, true, null))
				{
					instruments.Add(GetOptionInstrument(instr.InstrumentId, instr.RouteId));
				}
				return instruments;
			}

			return OptionLookup.GetForwardsOf(underlierInstrument);
		}	
	/// <summary>
	/// Subscribers are told of every instrument's deletion before the indexes are cleared, so they
	/// can still reach them. The option lookup, the remote lookup's caches, the five indexes, the
	/// exchanges, the stored lists and the snapshot flag are then reset.
	/// </summary>
	internal void Reset()
	    {
		    RaiseInstrumentsDeleted(instrumentsByTradableId.Values.SelectMany(x => x.Values).ToList());
		    OptionLookup.Clear();
		    instrumentLookup.ClearCaches();

		    instrumentsByRoute.Clear();
		    instrumentsByTradableId.Clear();
		    instrumentsById.Clear();
		    instrumentsBySession.Clear();
		    instrumentsByDataSource.Clear();
		    // The bag is emptied item by item through TryTake.
		    while (!exchanges.IsEmpty)
		    {
			    exchanges.TryTake(out _);
		    }

		    storedData.Clear();
		    allInstrumentsValid = false;
	    }	
	internal List<InstrumentMessage> GetInstrumentMessages()
		{
			// Option symbols are left out; every other instrument is turned back into a message by
			// CreateInstrumentMessage.
			return instrumentsByTradableId.Values.SelectMany(x => x.Values).Where(x => !x.isOptionSymbol()).Select(y=> y.CreateInstrumentMessage()).ToList();
		}	
	public void DisposeAll()
		{
			try
			{
				// ForEach stops at the first Dispose that throws, the catch swallows it, and the
				// index is then not cleared.
				instrumentsByTradableId.Values.SelectMany(x => x.Values).ToList().ForEach(x => x.Dispose());
				instrumentsByTradableId.Clear();
			}
			catch { }
		}	
	/// <summary>
	/// The message's first text is taken as the instrument id, and every tradable of that id on
	/// every route is updated. A null count or empty second text leaves that field as it was.
	/// </summary>
	internal void ProcessInstrumentUpdate(InstrumentSnapshotMessage msg)
	    {
		    var instrList = GetInstrumentsById(msg.FirstText);
		    if (instrList.Count == 0)
		    {
			    Utils.Log("InstrumentUpdateMessage",
				    "DataCache::ProcessInstrumentUpdateMessage::Can't find AggregatedInstrument instrument id: " +
				    msg.FirstText +
				    (msg.LongValue != null ? " contract id: " + msg.LongValue : ""), QuoteField2.Error);
			    return;
		    }

		    foreach (var instr in instrList)
		    {
			    if (msg.CountValue != null)
			    {
				    instr.TradeSessionStatusId = (int) msg.CountValue;
			    }

			    if (!string.IsNullOrEmpty(msg.SecondText))
			    {
				    instr.ExchangeSessionName = msg.SecondText;
			    }
		    }
	    }	
	/// <summary>
	/// The scope id is taken as the session id; the scope level always overwrites the session
	/// status, while the session name changes only when a non-empty one is sent.
	/// </summary>
	internal void ProcessTradeSessionSwitch(ScopeMessage msg)
	    {
		    var instrList = GetInstrumentsBySession(msg.ScopeId);
		    if (instrList.Count == 0)
		    {
			    Utils.Log("TradeSessionSwitchMessage",
				    $"DataCache::ProcessTradeSessionSwitchMessage::Can't find instruments by session id: {msg.ScopeId}",
				    QuoteField2.Warning);
			    return;
		    }

		    foreach (var instr in instrList)
		    {
			    instr.TradeSessionStatusId = msg.ScopeLevel;
			    if (!string.IsNullOrEmpty(msg.ScopeName))
			    {
				    instr.ExchangeSessionName = msg.ScopeName;
			    }
		    }
	    }

	    /// <summary>
	    /// The instrument-id key is SettlementDays as text and the route key is Frequency; every
	    /// tradable under that pair gets the message's yield to maturity, and an unknown pair is
	    /// ignored.
	    /// </summary>
	    internal void ProcessYieldUpdate(YtmMessage message)
	    {
		    if (!instrumentsById.TryGetValue(message.SettlementDays.ToString(), out var routeDict))
			    return;

		    if (!routeDict.TryGetValue(message.Frequency, out var inDict))
			    return;

		    List<IInstrument> dict = new List<IInstrument>(inDict.Values);
		    foreach (var val in dict)
		    {
			    val.YieldRate = message.YieldToMaturity;
		    }
	    }	
	/// <summary>
	/// Returns null for a message without name or supported routes. It also returns null for
	/// options, futures and CFD futures that carry no date settings.
	/// </summary>
	internal IInstrument CreateInstrumentFromMessage(InstrumentMessage mess)
		{
			if (mess == null || mess.Name == null || mess.RoutesSupported == null)
			{
				Utils.Log("Error creating instrument from empty instrument message", QuoteField2.Error);
				return null;
			}

			if ((mess.InstrDateSettingsList == null ? false : mess.InstrDateSettingsList.Count > 0) == false)
			{
				if ((mess.InstrType == InstrumentTypeEnum.OPTIONS || mess.InstrType == InstrumentTypeEnum.FUTURES || mess.InstrType == InstrumentTypeEnum.CFD_FUTURES))
				{
					return null;
				}
			}

			List<int> routesSupported = new List<int>(mess.RoutesSupported);
			List<int> tradableRoutes = new List<int>(mess.TradableRoutes);
			IInstrument result = null;

			// Tradable routes are built first, so the returned instrument is the first one built
			// on a tradable route when there is one. The second loop adds routes that are only
			// supported; a route in both lists is built once.
			for (int tradableIndex = 0; tradableIndex < tradableRoutes.Count; tradableIndex++)
			{
				int routeID = tradableRoutes[tradableIndex];
				List<IInstrument> list = InstrumentBuilder.BuildInstruments(dataCache, mess, routeID, CancellationToken.None, ServiceState.None);

				for (int createdIndex = 0; createdIndex < list.Count; createdIndex++)
				{
					ApplyMessageToRoute(list[createdIndex], mess, routeID);

					if (result == null)
					{
						result = list[createdIndex];
					}
				}
			}

			for (int routesIndex = 0; routesIndex < routesSupported.Count; routesIndex++)
			{
				int routeID = routesSupported[routesIndex];
				if (!tradableRoutes.Contains(routeID))
				{
					List<IInstrument> list = InstrumentBuilder.BuildInstruments(dataCache, mess, routeID, CancellationToken.None, ServiceState.None);

					for (int createdIndex = 0; createdIndex < list.Count; createdIndex++)
					{
						ApplyMessageToRoute(list[createdIndex], mess, routeID);

						if (result == null)
						{
							result = list[createdIndex];
						}
					}
				}
			}

			return result;
		}


	/// <summary>
	/// A new registration sets visibility and trading mode, announces the instrument in a one-item
	/// batch, then lets it recompute its hide-route mode. A duplicate instead updates the instance
	/// already indexed for that tradable id and route, and the freshly built one is not stored.
	/// </summary>
	internal void ApplyMessageToRoute(IInstrument inst, InstrumentMessage mess, int routeID)
	    {
		    if (RegisterInstrument(inst, mess, routeID))
		    {
			    if (inst == null) return;

			    UpdateHideRouteVisibility(inst, mess);
			    UpdateTradingMode(inst);
			    InstrumentsBatchUpdated?.Invoke(dataCache, new IInstrument[] { inst });
			    
			    inst.UpdateHideRouteMode();
		    }
		    else
		    {
			    if (mess == null) return;

			    var tempInstr = GetInstrumentByTradableRoute(inst.TradableId, routeID);
			    tempInstr.UpdateByMessage(mess);

			    UpdateTradingMode(tempInstr);
			    RaiseInstrumentUpdated(tempInstr);
		    }

		    // This fills the route name and quote route of the built instance when its route is
		    // known to the route cache; the quote route falls back to the route itself, for
		    // example a route 5 with no quote route quotes through 5.
		    if (inst.RouteName == null)
		    {
			    var route = dataCache.RouteCache.FindRouteById(inst.RouteId);
			    if (route != null)
			    {
				    inst.RouteName = route.Name;
				    inst.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
			    }
		    }
	    }	
	/// <summary>
	/// A tradable id of "-1" throws. Returns false without touching anything when the tradable id
	/// is already held on this route; otherwise it adds the instrument to each index, keeping any
	/// entry already present in the nested maps, and drops the snapshot.
	/// </summary>
	private bool RegisterInstrument(IInstrument inst, InstrumentMessage mess, int routeId)
	    {
		    var tradableID = inst.TradableId;
		    if (tradableID == "-1")
		    {
			    throw new ArgumentException("Invalid tradableID");
		    }

		    if (!instrumentsByTradableId.TryGetValue(tradableID, out var routeDict))
		    {
			    instrumentsByTradableId[tradableID] = routeDict = new ConcurrentDictionary<int, IInstrument>();
		    }

		    if (routeDict.TryGetValue(routeId, out _))
		    {
			    return false;
		    }

		    routeDict[routeId] = inst;

		    if (!instrumentsById.TryGetValue(mess.Id, out var d2))
		    {
			    instrumentsById[mess.Id] = d2 = new ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>();
		    }

		    if (!d2.TryGetValue(routeId, out var d3))
		    {
			    d2[routeId] = d3 = new ConcurrentDictionary<string, IInstrument>();
		    }

		    if (!d3.TryGetValue(tradableID, out _))
		    {
			    d3[tradableID] = inst;
		    }

		    if (!instrumentsByRoute.TryGetValue(routeId, out var d4))
		    {
			    instrumentsByRoute[routeId] = d4 = new ConcurrentDictionary<string, IInstrument>();
		    }

		    if (!d4.TryGetValue(tradableID, out _))
		    {
			    d4[tradableID] = inst;
		    }

		    if (!instrumentsBySession.TryGetValue(mess.TradingSessionsId, out var d5))
		    {
			    instrumentsBySession[mess.TradingSessionsId] = d5 = new ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>();
		    }

		    if (!d5.TryGetValue(routeId, out var d6))
		    {
			    d5[routeId] = d6 = new ConcurrentDictionary<string, IInstrument>();
		    }

		    if (!d6.TryGetValue(tradableID, out _))
		    {
			    d6[tradableID] = inst;
		    }

		    if (!string.IsNullOrEmpty(mess.DataSourceTradableId) && mess.DataSourceRouteId != null)
		    {
			    var quoteRouteId = (int)mess.DataSourceRouteId;
			    string quoteInstrumentTradableId = mess.DataSourceTradableId;

			    // A data source route of -1 means the quote route of the registering route (or
			    // that route itself). A data source tradable id of "-1" means the instrument's own
			    // id. For example, tradable "123" on route 5 whose route quotes through 9 is
			    // stored under 9, "123", "123".
			    if (quoteRouteId == -1)
			    {
				    var route = dataCache.RouteCache.FindRouteById(routeId);
				    if (route != null)
					    quoteRouteId = route.QuoteRouteId ?? route.RouteId;
			    }

			    if (quoteInstrumentTradableId == "-1")
				    quoteInstrumentTradableId = tradableID;

			    if (!instrumentsByDataSource.TryGetValue(quoteRouteId, out var d7))
			    {
				    instrumentsByDataSource[quoteRouteId] = d7 = new ConcurrentDictionary<string, ConcurrentDictionary<string, IInstrument>> ();
			    }
		
			    if (!d7.TryGetValue(quoteInstrumentTradableId, out var d8))
			    {
				    d7[quoteInstrumentTradableId] = d8 = new ConcurrentDictionary<string, IInstrument>();
			    }

			    if (!d8.TryGetValue(tradableID, out _))
			    {
				    d8[tradableID] = inst;
			    }
		    }

		    RegisterExchange(mess.TradingExchange);

		    allInstrumentsValid = false;

		    return true;
	    }	
	/// <summary>
	/// Only instruments in hide-route mode change visibility. One is hidden when the message lists
	/// exactly one supported and one tradable route and its route is not the tradable one, for
	/// example supported 4, tradable 7 and instrument route 4.
	/// </summary>
	internal void UpdateHideRouteVisibility(IInstrument inst, InstrumentMessage mess)
		{
			if (inst.IsHideRouteMode)
			{
				List<int> routesSupported = mess.RoutesSupported;
				List<int> tradableRoutes = mess.TradableRoutes;

				if (routesSupported.Count == 1 && tradableRoutes.Count == 1 && !tradableRoutes.Contains(inst.RouteId))
				{
					inst.InvisibleByUpdateHideRouteMode = true;
					return;
				}

				inst.InvisibleByUpdateHideRouteMode = false;
			}
		}	
	private void UpdateTradingMode(IInstrument inst)
		{
			var routeId = inst.RouteId;

			// Route -100 is always fully closed; other routes are fully closed when the connection
			// has no such route and the instrument does not list it as tradable. Otherwise the trading mode
			// is left as it is.
			if (routeId == -100 || (!((RouteProvider)dataCache.RouteCache).HasRouteId(routeId) && !inst.TradableRoutes.Contains(routeId)))
			{
				inst.TradingMode = TradingMode.FullyClosed;
			}
		}	
	/// <summary>
	/// Each non-null message is handed to the data cache with this cache as sender; nulls are
	/// skipped.
	/// </summary>
	internal void AddMessages(List<InstrumentMessage> listIm)
	    {
		    foreach (var instrumentMessage in listIm)
		    {
			    if (instrumentMessage == null)
				    continue;

			    dataCache.newMessage(this, instrumentMessage);
		    }
	    }	
	/// <summary>
	/// Every instrument of the session must be a NumberFormatter, since the cast throws otherwise;
	/// each one gets the session and an update event.
	/// </summary>
	public void ApplySession(Session sessContainer)
		{
			foreach (var instrument in GetInstrumentsBySession(sessContainer.Id))
			{
				((NumberFormatter)instrument).SetSession(sessContainer);
				RaiseInstrumentUpdated(instrument);
			}
		}	
	/// <summary>
	/// Only an info route passes its day-bar update mode on, both to its own instruments and to the
	/// instruments quoted through it; names and quote routes are set for every route.
	/// </summary>
	internal void ApplyRouteInfo(Route route)
	    {
		    var listAll = GetInstrumentsByRoute(route.RouteId);
		    for (var i = 0; i < listAll.Count; i++)
		    {
			    var instr = listAll[i];
			    if (instr == null)
				    continue;

			    instr.RouteName = route.Name;
			    instr.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
			    if (route.IsInfo)
				    instr.InstrumentDayBarMessageUpdateMode = route.InstrumentDayBarMessageUpdateMode;
		    }

		    OptionLookup.UpdateRouteInfo(route);

		    var instrWithQuotesCoursingThrough = GetInstrumentsForDataSourceRoute(route.RouteId);
		    for (var i = 0; i < instrWithQuotesCoursingThrough.Count; i++)
		    {
			    var instr = instrWithQuotesCoursingThrough[i];
			    if (instr == null || route.IsInfo == false)
				    continue;
			    instr.DataSourceCalculator.SetDayBarUpdateMode(route.InstrumentDayBarMessageUpdateMode);
		    }
	    }	
	/// <summary>
	/// Unlike ApplyRouteInfo, the day-bar update mode is applied on every call, whether or not the
	/// route is an info route.
	/// </summary>
	internal void ApplyRouteUpdate(Route route)
	    {
		    var listAll = GetInstrumentsByRoute(route.RouteId);
		    for (var i = 0; i < listAll.Count; i++)
		    {
			    var instr = listAll[i];
			    if (instr == null)
				    continue;

			    instr.RouteName = route.Name;
			    instr.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
			    instr.InstrumentDayBarMessageUpdateMode = route.InstrumentDayBarMessageUpdateMode;
		    }

		    OptionLookup.RefreshRouteInfo(route);

		    var instrWithQuotesCoursingThrough = GetInstrumentsForDataSourceRoute(route.RouteId);
		    for (var i = 0; i < instrWithQuotesCoursingThrough.Count; i++)
		    {
			    var instr = instrWithQuotesCoursingThrough[i];
			    if (instr == null)
				    continue;
			    instr.DataSourceCalculator.SetDayBarUpdateMode(route.InstrumentDayBarMessageUpdateMode);
		    }
	    }	
	/// <summary>
	/// Null and empty names are ignored, and a name is stored once, compared by exact text.
	/// </summary>
	public void RegisterExchange(string exchange)
		{
			if (!string.IsNullOrEmpty(exchange) && !exchanges.Contains(exchange))
			{
				exchanges.Add(exchange);
			}
		}
    }
}
