/*
 * Keeps the in-memory instrument set indexed several ways and answers lookups from those indexes:
 * by tradable id then route, by instrument id then route then tradable id, by route, by trading
 * session then route, and by data-source route then source tradable id. Instruments arrive through
 * CreateFromMessage, which builds one per route and passes each to UpdateForRoute. There
 * RegisterInstrument adds a new instrument to every index, while a repeated tradable id and route
 * updates the cached instance in place and raises OnUpdateInstrumentEvent. When NonFixedList is
 * set, lookups that miss the indexes call nonFixedLoader and then read the indexes again. Route,
 * session, yield, limit and trade-session messages change indexed instruments in place, and
 * ResetCaches empties the store.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using Instrument = OrderEditing.Instrument;
namespace App.Trading.Cache
{
	public class InstrumentCache : DataCacheBase, gw.IInstrumentLookup
	{
		private readonly be.DataCache dataCache;
		private bool nonFixedList;
		/// <summary>
		/// Set by GetInstrumentListByType once sortedInstruments is built, and cleared by
		/// RegisterInstrument for every newly indexed instrument, so the next call rebuilds the
		/// sorted list.
		/// </summary>
		private bool sortedListValid;
		private List<Instrument> sortedInstruments;
		/// <summary>
		/// Fallback source used by the lookup methods, mostly only while NonFixedList is true; it
		/// is built with this cache as an argument.
		/// </summary>
		private readonly InstrumentSupport.NonFixedInstrumentLoader nonFixedLoader;
		private readonly InstrumentSupport.InstrumentCache optionStore;
		private readonly InstrumentLists.InstrumentListRegistry snapshotCache = new InstrumentLists.InstrumentListRegistry();
		internal InstrumentLists.InstrumentListRegistry SnapshotCache => snapshotCache;

		internal InstrumentSupport.InstrumentCache OptionStore => optionStore;

		public event be.InstrumentUpdatedHandler OnUpdateInstrumentEvent;

		public event be.InstrumentAddedHandler OnAddInstrument;

		public event be.InstrumentAddedHandler OnAddOptionInstrument;

		/// <summary>
		/// Route id to tradable id to instrument. ApplyRouteChange and ApplyRouteUpdate read it to
		/// reach every instrument on one route.
		/// </summary>
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> instrumentsByRoute = new ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>();

		/// <summary>
		/// Primary index, tradable id to route id to instrument. A pair present here counts as
		/// registered, and RegisterInstrument returns false for a repeat of that pair.
		/// </summary>
		private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, Instrument>> instrumentsByTradableId = new ConcurrentDictionary<string, ConcurrentDictionary<int, Instrument>>();

		/// <summary>
		/// Instrument id (InstrumentMessage.Id) to route id to tradable id to instrument, so one
		/// instrument id can span several routes and tradable ids.
		/// </summary>
		private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>> instrumentsByInstrumentId = new ConcurrentDictionary<string, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>>();

		/// <summary>
		/// Trading session id (InstrumentMessage.TradingSessionsId) to route id to tradable id;
		/// read by ApplySession and ProcessTradeSessionSwitch.
		/// </summary>
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>> instrumentsBySession = new ConcurrentDictionary<int, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>>();

		/// <summary>
		/// Data-source route id to source tradable id to the dependent instrument's tradable id,
		/// letting a route change on the source reach the instruments fed from it.
		/// </summary>
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>>> sourceInstrumentsByRoute = new ConcurrentDictionary<int, ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>>>();

		/// <summary>
		/// A bag does not reject duplicates, so AddExchange checks Contains before adding.
		/// </summary>
		private readonly ConcurrentBag<string> exchanges = new ConcurrentBag<string>();

		/// <summary>
		/// The option store's InstrumentUpdated event is forwarded as OnAddOptionInstrument through
		/// OnOptionInstrumentAdded.
		/// </summary>
		public InstrumentCache(be.DataCache dataCache)
		{
			this.dataCache = dataCache;
			optionStore = new InstrumentSupport.InstrumentCache(dataCache, this);
			OptionStore.InstrumentUpdated += OnOptionInstrumentAdded;
			nonFixedLoader = new InstrumentSupport.NonFixedInstrumentLoader(dataCache, this);
		}

		/// <summary>
		/// Tries the indexes first. If that misses, it uses the loader's ygUB task when
		/// NonFixedList and dataCache.axrc are both true; otherwise, for a continuous tradable id,
		/// it uses the first continuous contract with the same instrument id.
		/// </summary>
		public Task<Instrument> GetByDescriptionAsync(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return Task.FromResult<Instrument>(null);
			}
			Instrument instrument = GetCachedInstrument(instrumentDescription);

			// The loader's task is returned as it is, so the continuous-contract fallback below is
			// not tried on this path.
			if (instrument == null && NonFixedList && dataCache.axrc)
			{
				return nonFixedLoader.ygUB(instrumentDescription);
			}

			if (instrument == null && InstrumentDescription.IsContiniousTradableId(instrumentDescription.TradableId))
			{
				IEnumerable<Instrument> instrumentsForId = GetInstrumentsByInstrumentId(instrumentDescription.InstrumentId);
				// Which continuous contract is first follows dictionary enumeration order, which
				// is not specified when several match.
				instrument = instrumentsForId.FirstOrDefault((Instrument instr) => instr.IsContiniousContract);
				return Task.FromResult<Instrument>(instrument);
			}

			return Task.FromResult<Instrument>(instrument);
		}

		/// <summary>
		/// Adds two fallbacks after GetByDescription: any visible instrument with the same tradable
		/// id on any route, and then a name search through the loader.
		/// </summary>
		public Instrument GetForLookupByDescription(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return null;
			}
			Instrument instrument = GetByDescription(instrumentDescription);
			if (instrument != null)
			{
				return instrument;
			}
			if (instrumentsByTradableId.TryGetValue(instrumentDescription.TradableId, out var byRoute))
			{
				// Route filtering is dropped here: the first instrument not hidden by hide-route
				// mode is returned, whatever its route.
				List<Instrument> list = new List<Instrument>(byRoute.Values).Where((Instrument x) => !x.InvisibleByUpdateHideRouteMode).ToList();
				if (list.Count > 0)
				{
					return list[0];
				}
			}
			// The name search runs whenever a name is present, even when NonFixedList is false.
			if (!string.IsNullOrEmpty(instrumentDescription.InstrumentName))
			{
				return GetNonFixedInstrument(instrumentDescription.InstrumentName);
			}
			return null;
		}

		/// <summary>
		/// Does the lookup synchronously and wraps the result in a completed task.
		/// </summary>
		public Task<Instrument> GetForLookupByDescriptionAsync(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return Task.FromResult<Instrument>(null);
			}
			return Task.FromResult<Instrument>(GetForLookupByDescription(instrumentDescription));
		}

		/// <summary>
		/// Follows the same order as GetByDescriptionAsync but calls uwUB synchronously, so the
		/// continuous-contract fallback still applies after a loader miss.
		/// </summary>
		public Instrument GetByDescription(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return null;
			}
			Instrument instrument = GetCachedInstrument(instrumentDescription);
			if (instrument == null && NonFixedList && dataCache.axrc)
			{
				instrument = nonFixedLoader.uwUB(instrumentDescription);
			}
			if (instrument == null && InstrumentDescription.IsContiniousTradableId(instrumentDescription.TradableId))
			{
				instrument = GetInstrumentsByInstrumentId(instrumentDescription.InstrumentId).FirstOrDefault((Instrument instr) => instr.IsContiniousContract);
			}
			return instrument;
		}

		/// <summary>
		/// Callers have already rejected a null description. Portfolios are delegated to
		/// MultiInstruments.fwUB and everything else needs an exact tradable id and route match.
		/// </summary>
		internal Instrument GetCachedInstrument(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO)
			{
				return MultiInstruments.fwUB(instrumentDescription);
			}
			// The check is needed because ConcurrentDictionary throws ArgumentNullException for a
			// null key.
			if (instrumentDescription.TradableId == null)
			{
				return null;
			}
			if (instrumentsByTradableId.TryGetValue(instrumentDescription.TradableId, out var byRoute))
			{
				if (byRoute.TryGetValue(instrumentDescription.RouteId, out var instrument))
				{
					return instrument;
				}
				// Only when Utils.aamj is set, an instrument stored under route -200 for this
				// tradable id answers a request for any route.
				if (Utils.aamj && byRoute.TryGetValue(-200, out var anyRouteInstrument))
				{
					return anyRouteInstrument;
				}
			}
			return null;
		}

		/// <summary>
		/// Filters the group-ordered list from GetInstrumentListByType without reordering it. Nulls
		/// and hidden instruments are dropped, and options and forwards stay only when their flag
		/// is set. For example, IncludeOptions alone keeps OPTIONS but drops FORWARD.
		/// </summary>
		public List<Instrument> getSortedInstruments(cl.LookupInstrumentType lookupInstrumentType)
		{
			bool includeOptions = lookupInstrumentType.HasFlag(cl.LookupInstrumentType.IncludeOptions);
			bool includeForwards = lookupInstrumentType.HasFlag(cl.LookupInstrumentType.IncludeForwards);
			List<Instrument> list = new List<Instrument>();
			List<Instrument> instrumentListByType = GetInstrumentListByType();
			foreach (Instrument item in instrumentListByType)
			{
				if (item != null && !item.InvisibleByUpdateHideRouteMode)
				{
					if (!includeOptions && item.InstrType == InstrumentTypeEnum.OPTIONS)
					{
						continue;
					}
					if (!includeForwards && item.InstrType == InstrumentTypeEnum.FORWARD)
					{
						continue;
					}
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// When true, several lookups fall back to nonFixedLoader after an index miss; only code
		/// inside the assembly can change it.
		/// </summary>
		public bool NonFixedList
		{
			get
			{
				return nonFixedList;
			}
			internal set
			{
				nonFixedList = value;
			}
		}

		public List<Instrument> GetNonFixedInstrumentStrikes(long contractID, Instrument baseOptInstrument, string filter)
		{
			return nonFixedLoader.aruj(contractID, baseOptInstrument, filter);
		}

		public List<Instrument> GetNonFixedInstrumentExpDates(gw.InstrumentLookupParams param)
		{
			return nonFixedLoader.arun(param);
		}

		public List<Instrument> GetNonFixedInstrumentContracts(gw.InstrumentLookupParams param)
		{
			return nonFixedLoader.aruo(param);
		}

		/// <summary>
		/// Passes every filter unchanged to aruk. The callback and token are for the loader's use,
		/// and the result comes back as a list.
		/// </summary>
		public List<Instrument> GetNonFixedInstrumentList(WaitCallback callback, CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false, byte? delivery = null, bool isSymbolLookup = false)
		{
			return nonFixedLoader.aruk(callback, cancellationToken, filterName, exchanges, instrumentTypes, generateStrikes, OptionMasterLookupMode, delivery, isSymbolLookup);
		}

		public List<Instrument> GetNonFixedInstrumentListByAssetName(string assetName)
		{
			return nonFixedLoader.xAUB(assetName);
		}

		public Instrument GetNonFixedInstrument(string instrumentName, bool useDisplayName = false)
		{
			return nonFixedLoader.tgUB(instrumentName, useDisplayName);
		}

		/// <summary>
		/// Checks the index under the id's decimal text, so 12345 is looked up as "12345", and
		/// calls the loader's tgUB only on a miss.
		/// </summary>
		public Instrument GetNonFixedInstrumentByTradableIdRouteId(long tradableID, int routeID)
		{
			Instrument cachedInstrument = GetInstrumentByTradableIdRouteId(tradableID.ToString(), routeID);
			return cachedInstrument ?? nonFixedLoader.tgUB(tradableID, routeID);
		}

		/// <summary>
		/// Cached instruments win. Without them, and with NonFixedList set, a numeric id is loaded
		/// through uAUB and the index is read again, so the result stays empty if the loader
		/// registered nothing.
		/// </summary>
		public List<Instrument> GetNonFixedInstrumentsByTradableID(string tradableID)
		{
			List<Instrument> instrumentsForTradableId = GetInstrumentsByTradableId(tradableID);
			if (instrumentsForTradableId.Count > 0 || !NonFixedList)
			{
				return instrumentsForTradableId;
			}
			// A tradable id that does not parse as a long returns an empty list without calling
			// the loader.
			if (!long.TryParse(tradableID, out var tradableId))
			{
				return new List<Instrument>();
			}
			nonFixedLoader.uAUB(tradableId);
			return GetInstrumentsByTradableId(tradableID);
		}

		/// <summary>
		/// First pass collects index hits and records misses, then one Task.Run call hands all
		/// misses to uQUB, and a second pass collects what the loader registered. Ids with no
		/// instruments are left out of the result. A cancellation seen at any check returns an
		/// empty dictionary and drops any partial results.
		/// </summary>
		public async Task<Dictionary<string, List<Instrument>>> GetNonFixedInstrumentsByTradableIDsAsync(List<string> tradableIDs, CancellationToken token)
		{
			Dictionary<string, List<Instrument>> dictionary = new Dictionary<string, List<Instrument>>();
			List<string> notFoundIds = new List<string>();
			foreach (string tradableID in tradableIDs)
			{
				if (token.IsCancellationRequested)
				{
					return new Dictionary<string, List<Instrument>>();
				}
				List<Instrument> instrumentsForTradableId = GetInstrumentsByTradableId(tradableID);
				if (instrumentsForTradableId.Count > 0)
				{
					dictionary[tradableID] = instrumentsForTradableId;
					continue;
				}
				notFoundIds.Add(tradableID);
			}
			// When NonFixedList is false, misses are simply left out of the result.
			if (NonFixedList)
			{
				await Task.Run(delegate
				{
					nonFixedLoader.uQUB(notFoundIds, token);
				});
				foreach (string tradableID2 in notFoundIds)
				{
					if (token.IsCancellationRequested)
					{
						return new Dictionary<string, List<Instrument>>();
					}
					List<Instrument> instrumentsForTradableId = GetInstrumentsByTradableId(tradableID2);
					if (instrumentsForTradableId.Count > 0)
					{
						dictionary[tradableID2] = instrumentsForTradableId;
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Same pattern as the tradable-id version, calling uwUB with the instrument id and route
		/// -1 before reading the index again.
		/// </summary>
		public List<Instrument> GetNonFixedInstrumentsByInstrumentId(string instrumentId)
		{
			List<Instrument> instrumentsForId = GetInstrumentsByInstrumentId(instrumentId);
			if (instrumentsForId.Count > 0 || !NonFixedList)
			{
				return instrumentsForId;
			}
			nonFixedLoader.uwUB(instrumentId, -1);
			return GetInstrumentsByInstrumentId(instrumentId);
		}

		/// <summary>
		/// With NonFixedList set, the loader searches the pattern across the listed types and the
		/// matches are resolved and sorted. Otherwise it does a case-insensitive substring match on
		/// DisplayName over the sorted list, so "eur" matches "EUR/USD". An empty pattern returns
		/// an empty list.
		/// </summary>
		public List<Instrument> GetInstrumentsByDisplayName(string pattern)
		{
			List<Instrument> list = new List<Instrument>();
			if (string.IsNullOrEmpty(pattern))
			{
				return list;
			}
			if (NonFixedList)
			{
				foreach (Instrument found in GetNonFixedInstrumentList(null, CancellationToken.None, pattern, null, new List<InstrumentTypeEnum>
				{
					InstrumentTypeEnum.CFD_INDEX,
					InstrumentTypeEnum.FUTURES,
					InstrumentTypeEnum.FOREX,
					InstrumentTypeEnum.INDICES,
					InstrumentTypeEnum.CRYPTO_CCY,
					InstrumentTypeEnum.SPREADBET,
					InstrumentTypeEnum.EQUITIES,
					InstrumentTypeEnum.CFD_FUTURES,
					InstrumentTypeEnum.BOND,
					InstrumentTypeEnum.ETF,
					InstrumentTypeEnum.TBILL,
					InstrumentTypeEnum.SPOT,
					InstrumentTypeEnum.FORWARD,
					InstrumentTypeEnum.CORPORATE,
					InstrumentTypeEnum.OPTIONS
				}))
				{
					// Resolving through GetByDescription replaces each loader result with the
					// cached instance and drops those that do not resolve.
					Instrument byDescription = GetByDescription(found.InstrumentDescription);
					if (byDescription != null)
					{
						list.Add(byDescription);
					}
				}
				// SortInstruments also drops hidden instruments and any whose group is not in the
				// configured group list.
				list = SortInstruments(list);
			}
			else
			{
				string upperPattern = pattern.ToUpper();
				foreach (Instrument instrument in GetInstrumentListByType())
				{
					if (instrument.DisplayName.ToUpper().Contains(upperPattern))
					{
						list.Add(instrument);
					}
				}
			}
			return list;
		}

		public ab.InstrumentInfo GetNonFixedInstrumentInfo(Instrument instrument)
		{
			return nonFixedLoader.arum(instrument);
		}

		/// <summary>
		/// Flattens every route and tradable id for the session; an unknown session gives an empty
		/// list.
		/// </summary>
		public List<Instrument> GetInstrumentsBySessionId(int sessionId)
		{
			List<Instrument> list = new List<Instrument>();
			if (!instrumentsBySession.TryGetValue(sessionId, out var byRoute))
			{
				return list;
			}
			foreach (ConcurrentDictionary<string, Instrument> byTradableId in new List<ConcurrentDictionary<string, Instrument>>(byRoute.Values))
			{
				list.AddRange(byTradableId.Values);
			}
			return list;
		}

		/// <summary>
		/// When the cache is valid the caller gets a new copy of it. A rebuild stores the sorted
		/// list and returns that same list instance.
		/// </summary>
		public List<Instrument> GetInstrumentListByType()
		{
			if (sortedListValid)
			{
				return new List<Instrument>(sortedInstruments);
			}
			List<Instrument> list = new List<Instrument>();
			foreach (ConcurrentDictionary<int, Instrument> byRoute in new List<ConcurrentDictionary<int, Instrument>>(instrumentsByTradableId.Values))
			{
				list.AddRange(byRoute.Values);
			}
			List<Instrument> result = (sortedInstruments = SortInstruments(list));
			sortedListValid = true;
			return result;
		}

		/// <summary>
		/// Groups visible instruments by GroupId, sorts each group with
		/// GenericInstrumentSortComparer, and joins the groups in the order of the GroupId values
		/// in dataCache.axqs.bbsl. For example, with entries for groups 3 then 1, group 3 comes
		/// first, group 1 follows, and instruments in group 2 are left out. A group id listed twice
		/// appears twice.
		/// </summary>
		private List<Instrument> SortInstruments(List<Instrument> unsortedInstrumentsList)
		{
			Dictionary<int, List<Instrument>> dictionary = new Dictionary<int, List<Instrument>>();
			_ = dataCache.axqj.dwQB.Length;
			foreach (Instrument item in unsortedInstrumentsList)
			{
				if (!item.InvisibleByUpdateHideRouteMode)
				{
					if (!dictionary.TryGetValue(item.GroupId, out var group))
					{
						group = (dictionary[item.GroupId] = new List<Instrument>());
					}
					group.Add(item);
				}
			}
			foreach (List<Instrument> group in dictionary.Values)
			{
				group.Sort(new InstrumentSupport.GenericInstrumentSortComparer());
			}
			List<InstrumentType> list = new List<InstrumentType>(dataCache.axqs.bbsl);
			List<Instrument> list2 = new List<Instrument>();
			for (int i = 0; i < list.Count; i++)
			{
				if (dictionary.TryGetValue(list[i].GroupId, out var groupInstruments))
				{
					list2.AddRange(groupInstruments);
				}
			}
			return list2;
		}
        /// <summary>
        /// Null when dataCache or either link in the chain is null.
        /// </summary>
        public MultiInstrumentCache MultiInstruments => dataCache?.axqg?.axss;

		/// <summary>
		/// Non-futures return their own description. For a future it looks up, on the same route,
		/// the tradable id with a leading minus sign ("123" becomes "-123") and returns null if
		/// that is not cached.
		/// </summary>
		public InstrumentDescription GetCorrectInstrumentNameForContiniouseContract(Instrument underlier)
		{
			if (underlier == null)
			{
				return null;
			}
			InstrumentDescription instrumentDescription = underlier?.InstrumentDescription;
			if (underlier.InstrType != InstrumentTypeEnum.FUTURES)
			{
				return instrumentDescription;
			}
			return GetInstrumentByTradableIdRouteId("-" + instrumentDescription.TradableId, underlier.RouteId)?.InstrumentDescription;
		}

		/// <summary>
		/// Searches the requested route first and widens to every route on a miss. A non-empty
		/// underlierTradableID keeps only exact, non-continuous matches. A single candidate is
		/// returned as it is; with several, the first non-continuous one on a tradable route wins,
		/// otherwise the first of the list.
		/// </summary>
		public Instrument FindUnderlier(string instrumentID, int routeID, string underlierTradableID)
		{
			List<Instrument> list = GetInstrumentsByInstrumentIdAndRoute(instrumentID, routeID);
			if (list.Count == 0)
			{
				list = GetInstrumentsByInstrumentId(instrumentID);
			}
			if (list.Count == 0)
			{
				return null;
			}
			if (!string.IsNullOrEmpty(underlierTradableID))
			{
				list = list.Where((Instrument i) => i.TradableId == underlierTradableID && !i.IsContiniousContract).ToList();
				if (list.Count == 0)
				{
					return null;
				}
			}
			if (list.Count == 1)
			{
				return list[0];
			}
			return list.FirstOrDefault((Instrument i) => i.RouteIsTradable && !i.IsContiniousContract) ?? list.First();
		}

		/// <summary>
		/// Exact lookup with no fallback; a null tradableID makes TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public Instrument GetInstrumentByTradableIdRouteId(string tradableID, int routeID)
		{
			if (instrumentsByTradableId.TryGetValue(tradableID, out var byRoute) && byRoute.TryGetValue(routeID, out var instrument))
			{
				return instrument;
			}
			return null;
		}

		/// <summary>
		/// Returns the instruments whose data source is this tradable id on this route, as filled
		/// in by RegisterInstrument.
		/// </summary>
		public List<Instrument> GetSourcesInstrumentsByTradableIdRouteId(string tradableID, int routeID)
		{
			if (sourceInstrumentsByRoute.TryGetValue(routeID, out var bySourceTradableId) && bySourceTradableId.TryGetValue(tradableID, out var sourceInstruments))
			{
				return new List<Instrument>(sourceInstruments.Values);
			}
			return new List<Instrument>();
		}

		/// <summary>
		/// Flattens every source tradable id under the route into one list.
		/// </summary>
		public List<Instrument> GetSourceInstrumentsByRoute(int routeID)
		{
			if (!sourceInstrumentsByRoute.TryGetValue(routeID, out var bySourceTradableId))
			{
				return new List<Instrument>();
			}
			List<Instrument> list = new List<Instrument>();
			foreach (ConcurrentDictionary<string, Instrument> sourceInstruments in new List<ConcurrentDictionary<string, Instrument>>(bySourceTradableId.Values))
			{
				list.AddRange(sourceInstruments.Values);
			}
			return list;
		}

		private List<Instrument> GetInstrumentsByInstrumentIdAndRoute(string instrumentId, int routeId)
		{
			if (instrumentsByInstrumentId.TryGetValue(instrumentId, out var byRoute) && byRoute.TryGetValue(routeId, out var byTradableId))
			{
				return new List<Instrument>(byTradableId.Values);
			}
			return new List<Instrument>();
		}

		/// <summary>
		/// Flattens all routes and tradable ids for the instrument id; an unknown id gives an empty
		/// list.
		/// </summary>
		public List<Instrument> GetInstrumentsByInstrumentId(string instrumentID)
		{
			List<Instrument> list = new List<Instrument>();
			if (!instrumentsByInstrumentId.TryGetValue(instrumentID, out var byRoute))
			{
				return list;
			}
			foreach (ConcurrentDictionary<string, Instrument> byTradableId in new List<ConcurrentDictionary<string, Instrument>>(byRoute.Values))
			{
				list.AddRange(byTradableId.Values);
			}
			return list;
		}

		/// <summary>
		/// Filters the flattened list by each instrument's RouteId property instead of by the index
		/// key.
		/// </summary>
		public List<Instrument> GetInstrumentsByInstrumentIdRouteId(string instrumentID, int routeID)
		{
			List<Instrument> list = new List<Instrument>();
			foreach (Instrument instrument in GetInstrumentsByInstrumentId(instrumentID))
			{
				if (instrument.RouteId == routeID)
				{
					list.Add(instrument);
				}
			}
			return list;
		}

		public List<Instrument> GetInstrumentsByTradableId(string tradableID)
		{
			if (!instrumentsByTradableId.TryGetValue(tradableID, out var byRoute))
			{
				return new List<Instrument>();
			}
			return new List<Instrument>(byRoute.Values);
		}

		private List<Instrument> GetInstrumentsByRoute(int routeId)
		{
			if (instrumentsByRoute.TryGetValue(routeId, out var byTradableId))
			{
				return new List<Instrument>(byTradableId.Values);
			}
			return new List<Instrument>();
		}

		/// <summary>
		/// Raised only when there are subscribers and dataCache.axrc is true; the sender is
		/// dataCache, not this cache.
		/// </summary>
		public void OnUpdateInstrument(Instrument instr)
		{
			if (OnUpdateInstrumentEvent != null && dataCache.axrc)
			{
				OnUpdateInstrumentEvent(dataCache, instr);
			}
		}

		public bool UpdateYieldRate(Instrument instrument)
		{
			return nonFixedLoader.yQUB(instrument);
		}

		public bool UpdateInstrument(Instrument instrument)
		{
			return nonFixedLoader.arul(instrument);
		}

		/// <summary>
		/// Order follows ConcurrentBag enumeration, which is unspecified.
		/// </summary>
		public List<string> GetAllExchanges()
		{
			return exchanges.ToList();
		}

		/// <summary>
		/// Expects rows of key and value, with keys matched case-insensitively and the last
		/// occurrence winning. For example, [["TradableId","42"],["RouteId","7"]] looks up tradable
		/// id "42" on route 7. A route id that does not parse as an int leaves the result null. Any
		/// exception, such as a row shorter than two items, is logged through Utils.abfs and the
		/// result stays null.
		/// </summary>
		public void GetInstrumentFromData(string[][] data, out Instrument instrument)
		{
			instrument = null;

			if (data == null)
			{
				return;
			}
			try
			{
				string tradableId = string.Empty;
				string routeIdText = string.Empty;
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i][0].ToLower() == "tradableid")
					{
						tradableId = data[i][1];
					}
					else if (data[i][0].ToLower() == "routeid")
					{
						routeIdText = data[i][1];
					}
				}
				if (!string.IsNullOrEmpty(tradableId) && int.TryParse(routeIdText, out var routeId))
				{
					instrument = GetInstrumentByTradableIdRouteId(tradableId, routeId);
				}
			}
			catch (Exception ex)
			{
				Utils.abfs(ex);
			}
		}

		/// <summary>
		/// An instrument id not yet indexed is first passed to the loader's uwUB, even when
		/// NonFixedList is false. Null is returned only if that also gives null; otherwise the
		/// answer comes from the option store.
		/// </summary>
		public Instrument GetOptionInstrumentByInstrIdRouteId(string instrumentID, int routeID)
		{
			if (!instrumentsByInstrumentId.TryGetValue(instrumentID, out var _) && nonFixedLoader.uwUB(instrumentID, routeID) == null)
			{
				return null;
			}
			return OptionStore.FindInstrument(instrumentID, routeID);
		}

		public List<Instrument> GetOptionInstruments()
		{
			return OptionStore.GetVisibleInstruments();
		}

		/// <summary>
		/// With NonFixedList set, the loader searches options by the underlier's SourceName
		/// (ShortName when it is empty), without strikes and in option-master mode. Each hit is
		/// then resolved through GetOptionInstrumentByInstrIdRouteId. A hit that does not resolve
		/// is added as null, so callers should check entries.
		/// </summary>
		public List<Instrument> GetOptionsInstrumentsByUnderlierInstrument(Instrument underlierInstrument)
		{
			if (underlierInstrument == null)
			{
				return new List<Instrument>();
			}
			if (NonFixedList)
			{
				string sourceName = (!string.IsNullOrEmpty(underlierInstrument.SourceName) ? underlierInstrument.SourceName : underlierInstrument.ShortName);
				List<Instrument> list = new List<Instrument>();
				foreach (Instrument found in GetNonFixedInstrumentList(null, CancellationToken.None, sourceName, null, new List<InstrumentTypeEnum>
				{
					InstrumentTypeEnum.OPTIONS
				}, generateStrikes: false, OptionMasterLookupMode: true))
				{
					list.Add(GetOptionInstrumentByInstrIdRouteId(found.InstrumentId, found.RouteId));
				}
				return list;
			}
			return OptionStore.GetInstrumentsForUnderlier(underlierInstrument);
		}

		/// <summary>
		/// Collects the ForwardBaseInstrumentID of each option instrument whose base is not indexed
		/// by instrument id, removes duplicates, and hands the list to ugUB even when it is empty.
		/// </summary>
		public void LoadMissingForwardBaseInstruments()
		{
			List<Instrument> optionInstruments = GetOptionInstruments();
			List<string> list = new List<string>();
			foreach (Instrument item in optionInstruments)
			{
				string forwardBaseInstrumentID = item.ForwardBaseInstrumentID;
				if (!string.IsNullOrEmpty(forwardBaseInstrumentID) && GetInstrumentsByInstrumentId(forwardBaseInstrumentID).Count <= 0)
				{
					list.Add(forwardBaseInstrumentID);
				}
			}
			list = list.Distinct().ToList();
			nonFixedLoader.ugUB(list);
		}

		/// <summary>
		/// Clears the option store, the loader and every index. The exchange bag is drained one
		/// item at a time with TryTake, and then the snapshot registry is cleared.
		/// </summary>
		internal void ResetCaches()
		{
			OptionStore.ClearInstruments();
			nonFixedLoader.aruh();
			instrumentsByRoute.Clear();
			instrumentsByTradableId.Clear();
			instrumentsByInstrumentId.Clear();
			instrumentsBySession.Clear();
			sourceInstrumentsByRoute.Clear();
			string result;
			while (!exchanges.IsEmpty)
			{
				exchanges.TryTake(out result);
			}
			snapshotCache.Clear();
		}

		/// <summary>
		/// Builds a message for each non-option instrument in the tradable-id index, across all
		/// routes.
		/// </summary>
		internal List<InstrumentMessage> GetNonOptionInstrumentMessages()
		{
			return (from x in instrumentsByTradableId.Values.SelectMany((ConcurrentDictionary<int, Instrument> x) => x.Values)
				where !x.isOptionSymbol()
				select x).Select((Instrument y) => y.CreateInstrumentMessage()).ToList();
		}

		/// <summary>
		/// Disposes every instrument in the tradable-id index and then clears that index; any
		/// exception is caught and ignored.
		/// </summary>
		public void DisposeAllInstruments()
		{
			try
			{
				(from x in instrumentsByTradableId.Values.SelectMany((ConcurrentDictionary<int, Instrument> x) => x.Values)
					select x).ToList().ForEach(delegate(Instrument x)
				{
					x.Dispose();
				});
				instrumentsByTradableId.Clear();
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Applies the update to every instrument sharing msg.aiyn, across all routes. Status
		/// changes only when aiyp has a value and the session name only when aiyq is non-empty. An
		/// unknown id is logged as an error.
		/// </summary>
		internal void ProcessInstrumentUpdate(am.InstrumentUpdateMessage msg)
		{
			List<Instrument> instrumentsForId = GetInstrumentsByInstrumentId(msg.aiyn);
			if (instrumentsForId.Count == 0)
			{
				Utils.abfs("InstrumentUpdateMessage", "DataCache::ProcessInstrumentUpdateMessage::Can't find AggregatedInstrument instrument id: " + msg.aiyn + (msg.aiyo.HasValue ? ((msg.aiyo.HasValue ? (" contract id: " + msg.aiyo.Value) : string.Empty)) : string.Empty), OrderEditing.LogSeverity.Error);
				return;
			}
			foreach (Instrument item in instrumentsForId)
			{
				if (msg.aiyp.HasValue)
				{
					item.TradeSessionStatusId = msg.aiyp.Value;
				}
				if (!string.IsNullOrEmpty(msg.aiyq))
				{
					item.ExchangeSessionName = msg.aiyq;
				}
			}
		}

		/// <summary>
		/// Every instrument in session msg.bakc gets status bakd. The session name changes only
		/// when bake is non-empty. No match is logged at Info level.
		/// </summary>
		internal void ProcessTradeSessionSwitch(am.TradeSessionSwitchMessage msg)
		{
			List<Instrument> list = GetInstrumentsBySessionId(msg.bakc);
			if (list.Count == 0)
			{
				Utils.abfs("TradeSessionSwitchMessage", string.Format("DataCache::ProcessTradeSessionSwitchMessage::Can't find instruments by session id: {0}", msg.bakc), OrderEditing.LogSeverity.Info);
				return;
			}
			foreach (Instrument item in list)
			{
				item.TradeSessionStatusId = msg.bakd;
				if (!string.IsNullOrEmpty(msg.bake))
				{
					item.ExchangeSessionName = msg.bake;
				}
			}
		}

		/// <summary>
		/// Finds the instruments by akab as text and route akac and sets YieldRate to akad on each;
		/// a missing key at either level returns silently.
		/// </summary>
		internal void ProcessYieldRateUpdate(am.YieldRateMessage message)
		{
			if (!instrumentsByInstrumentId.TryGetValue(message.akab.ToString(), out var byRoute))
			{
				return;
			}
			if (!byRoute.TryGetValue(message.akac, out var byTradableId))
			{
				return;
			}
			foreach (Instrument item in new List<Instrument>(byTradableId.Values))
			{
				item.YieldRate = message.akad;
			}
		}

		/// <summary>
		/// Missing name or supported routes is logged as an error and returns null. Instruments are
		/// built through VAUB first for each tradable route and then for each supported route that
		/// is not tradable, and every built instrument goes through UpdateForRoute. The first one
		/// built is returned, so it comes from a tradable route whenever one yields any.
		/// </summary>
		internal Instrument CreateFromMessage(InstrumentMessage mess)
		{
			if (mess == null || mess.Name == null || mess.RoutesSupported == null)
			{
				Utils.abfs("Error creating instrument from empty instrument message", OrderEditing.LogSeverity.Error);
				return null;
			}
			// Each of these three checks returns null when the type matches and the date settings
			// list is null or empty; options, futures and CFD futures need date settings.
			if (!((mess.InstrDateSettingsList != null && mess.InstrDateSettingsList.Count > 0) || mess.InstrType != InstrumentTypeEnum.OPTIONS))
			{
				return null;
			}
			if (!((mess.InstrDateSettingsList != null && mess.InstrDateSettingsList.Count > 0) || mess.InstrType != InstrumentTypeEnum.FUTURES))
			{
				return null;
			}
			if (!((mess.InstrDateSettingsList != null && mess.InstrDateSettingsList.Count > 0) || mess.InstrType != InstrumentTypeEnum.CFD_FUTURES))
			{
				return null;
			}
			List<int> list = new List<int>(mess.RoutesSupported);
			List<int> list2 = new List<int>(mess.TradableRoutes);
			Instrument result = null;
			for (int i = 0; i < list2.Count; i++)
			{
				int routeID = list2[i];
				List<Instrument> list3 = InstrumentSupport.InstrumentCacheBuilder.VAUB(dataCache, mess, routeID, CancellationToken.None, be.LoadMode.Default);
				for (int j = 0; j < list3.Count; j++)
				{
					UpdateForRoute(list3[j], mess, routeID);
					if (result == null)
					{
						result = list3[j];
					}
				}
			}
			for (int k = 0; k < list.Count; k++)
			{
				int supportedRouteId = list[k];
				// Skips routes already built as tradable. For example, supported [1,2,3] with
				// tradable [2] builds route 2, then 1 and 3.
				if (list2.Contains(supportedRouteId))
				{
					continue;
				}
				List<Instrument> list4 = InstrumentSupport.InstrumentCacheBuilder.VAUB(dataCache, mess, supportedRouteId, CancellationToken.None, be.LoadMode.Default);
				for (int l = 0; l < list4.Count; l++)
				{
					UpdateForRoute(list4[l], mess, supportedRouteId);
					if (result == null)
					{
						result = list4[l];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A new registration sets visibility and closed state, raises OnAddInstrument, then calls
		/// UpdateHideRouteMode. An existing registration updates the cached instance from the
		/// message and raises the update event, leaving inst out of the indexes.
		/// </summary>
		internal void UpdateForRoute(Instrument inst, InstrumentMessage mess, int routeID)
		{
			if (RegisterInstrument(inst, mess, routeID))
			{
				if (inst == null)
				{
					return;
				}
				UpdateHideRouteVisibility(inst, mess);
				CloseIfRouteUnavailable(inst);
				OnAddInstrument?.Invoke(dataCache, new Instrument[] { inst });
				inst.UpdateHideRouteMode();
			}
			else
			{
				if (mess == null)
				{
					return;
				}
				Instrument existing = GetInstrumentByTradableIdRouteId(inst.TradableId, routeID);
				// The halt warning shows only when dataCache.axrc and Utils.aayo are set and the
				// message reports TradingHalt while inst does not.
				if (dataCache.axrc && Utils.aayo && mess.TradingMode == com.TalnoNor.Trading.cache.TradingMode.TradingHalt && inst.TradingMode != com.TalnoNor.Trading.cache.TradingMode.TradingHalt)
				{
					ShowTradingHaltWarning(existing.DisplayName);
				}
				existing.UpdateByMessage(mess);
				CloseIfRouteUnavailable(existing);
				OnUpdateInstrument(existing);
			}
			// QuoteRouteId falls back to the route's own RouteId when the route has no quote
			// route.
			if (inst.RouteName == null && dataCache.axqj.fQQB(inst.RouteId) is var route && route != null)
			{
				inst.RouteName = route.Name;
				inst.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
			}
		}

		/// <summary>
		/// Both texts take the instrument's display name as their one argument and are logged at
		/// Warning level in the Trading category.
		/// </summary>
		private void ShowTradingHaltWarning(string instr)
		{
			string header = gw.ResourceTranslator.aajr("InstrumentHalt.WarningMessage.Warning.header", new string[]
			{
				instr
			});
			string message = gw.ResourceTranslator.aajr("InstrumentHalt.WarningMessage.Warning.message", new string[]
			{
				instr
			});
			Utils.abfs(header, message, OrderEditing.LogSeverity.Warning, OrderEditing.LogCategory.Trading, false);
		}

		/// <summary>
		/// Returns false only when this tradable id and route are already registered. A tradable id
		/// of "-1" is logged as invalid and returns true without being indexed. Otherwise the
		/// instrument goes into every index, each only where no entry exists yet; then the exchange
		/// is recorded and the sorted list is invalidated.
		/// </summary>
		private bool RegisterInstrument(Instrument inst, InstrumentMessage mess, int routeId)
		{
			string tradableId = inst.TradableId;
			if (tradableId == "-1")
			{
				Utils.abfs("Invalid tradableID::Instrument name " + inst?.DisplayName + "::Instrument message name " + mess?.Name + "::Instrument ID " + mess?.Id);
				return true;
			}
			if (!instrumentsByTradableId.TryGetValue(tradableId, out var routes))
			{
				instrumentsByTradableId[tradableId] = (routes = new ConcurrentDictionary<int, Instrument>());
			}
			// The tradable-id index alone decides new or existing: a repeat returns before any
			// other index is touched.
			if (routes.TryGetValue(routeId, out var _))
			{
				return false;
			}
			routes[routeId] = inst;
			if (!instrumentsByInstrumentId.TryGetValue(mess.Id, out var idRoutes))
			{
				instrumentsByInstrumentId[mess.Id] = (idRoutes = new ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>());
			}
			if (!idRoutes.TryGetValue(routeId, out var idInstruments))
			{
				idRoutes[routeId] = (idInstruments = new ConcurrentDictionary<string, Instrument>());
			}
			if (!idInstruments.TryGetValue(tradableId, out var _))
			{
				idInstruments[tradableId] = inst;
			}
			if (!instrumentsByRoute.TryGetValue(routeId, out var routeInstruments))
			{
				instrumentsByRoute[routeId] = (routeInstruments = new ConcurrentDictionary<string, Instrument>());
			}
			if (!routeInstruments.TryGetValue(tradableId, out var _))
			{
				routeInstruments[tradableId] = inst;
			}
			if (!instrumentsBySession.TryGetValue(mess.TradingSessionsId, out var sessionRoutes))
			{
				instrumentsBySession[mess.TradingSessionsId] = (sessionRoutes = new ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>());
			}
			if (!sessionRoutes.TryGetValue(routeId, out var sessionInstruments))
			{
				sessionRoutes[routeId] = (sessionInstruments = new ConcurrentDictionary<string, Instrument>());
			}
			if (!sessionInstruments.TryGetValue(tradableId, out var _))
			{
				sessionInstruments[tradableId] = inst;
			}
			// A source link is stored only when both a source tradable id and a source route are
			// present.
			if (!string.IsNullOrEmpty(mess.DataSourceTradableId) && mess.DataSourceRouteId.HasValue)
			{
				int sourceRouteId = mess.DataSourceRouteId.Value;
				// Route -1 is replaced by the route's QuoteRouteId or RouteId. For example, route
				// 5 with QuoteRouteId 9 stores the link under 9, and a route missing from the
				// registry leaves -1 as the key.
				if (sourceRouteId == -1)
				{
					com.TalnoNor.Trading.cache.Route route = dataCache.axqj.fQQB(routeId);
					if (route != null)
					{
						sourceRouteId = route.QuoteRouteId ?? route.RouteId;
					}
				}
				string sourceTradableId = mess.DataSourceTradableId;
				// A source tradable id of "-1" means the instrument is stored as its own source.
				if (sourceTradableId == "-1")
				{
					sourceTradableId = tradableId;
				}
				if (!sourceInstrumentsByRoute.TryGetValue(sourceRouteId, out var bySourceTradableId))
				{
					sourceInstrumentsByRoute[sourceRouteId] = (bySourceTradableId = new ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>>());
				}
				if (!bySourceTradableId.TryGetValue(sourceTradableId, out var sourceInstruments))
				{
					bySourceTradableId[sourceTradableId] = (sourceInstruments = new ConcurrentDictionary<string, Instrument>());
				}
				if (!sourceInstruments.TryGetValue(tradableId, out var _))
				{
					sourceInstruments[tradableId] = inst;
				}
			}
			AddExchange(mess.TradingExchange);
			sortedListValid = false;
			return true;
		}

		/// <summary>
		/// Only hide-route-mode instruments change. An instrument is hidden when the message lists
		/// exactly one supported and one tradable route and its route is not the tradable one. For
		/// example, supported [4] and tradable [7] hide the route-4 instrument. Any other case
		/// makes it visible.
		/// </summary>
		internal void UpdateHideRouteVisibility(Instrument inst, InstrumentMessage mess)
		{
			if (inst.IsHideRouteMode)
			{
				List<int> routesSupported = mess.RoutesSupported;
				List<int> tradableRoutes = mess.TradableRoutes;
				if (routesSupported.Count == 1 && tradableRoutes.Count == 1 && !tradableRoutes.Contains(inst.RouteId))
				{
					inst.InvisibleByUpdateHideRouteMode = true;
				}
				else
				{
					inst.InvisibleByUpdateHideRouteMode = false;
				}
			}
		}

		/// <summary>
		/// Marks the instrument FullyClosed when its route is -100, or when gwQB on the route
		/// registry is false and the instrument's TradableRoutes lacks the route. Otherwise the
		/// mode is left unchanged.
		/// </summary>
		private void CloseIfRouteUnavailable(Instrument inst)
		{
			int routeId = inst.RouteId;
			if (routeId == -100 || (!((bgQB.RouteRegistry)dataCache.axqj).gwQB(routeId) && !inst.TradableRoutes.Contains(routeId)))
			{
				inst.TradingMode = com.TalnoNor.Trading.cache.TradingMode.FullyClosed;
			}
		}

		/// <summary>
		/// Passes each non-null message to dataCache.newMessage with this cache as the sender; null
		/// entries are skipped.
		/// </summary>
		internal void ProcessInstrumentMessages(List<InstrumentMessage> listIm)
		{
			foreach (InstrumentMessage item in listIm)
			{
				if (item != null)
				{
					dataCache.newMessage(this, item);
				}
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException for instruments that are not DataInstrument. Each
		/// instrument gets apao with the session and then an update event.
		/// </summary>
		public void ApplySession(com.TalnoNor.Trading.cache.Session sessContainer)
		{
			List<Instrument> list = GetInstrumentsBySessionId(sessContainer.Id);
			foreach (Instrument item in list)
			{
				((OrderEditing.DataInstrument)item).apao(sessContainer);
				OnUpdateInstrument(item);
			}
		}

		/// <summary>
		/// Copies name and quote route to each instrument on the route, and sets the day-bar mode
		/// only for info routes. It then calls ApplyRouteUpdate on the option store and passes the
		/// mode to source instruments' calculators, again only for info routes.
		/// </summary>
		internal void ApplyRouteChange(com.TalnoNor.Trading.cache.Route route)
		{
			List<Instrument> list = GetInstrumentsByRoute(route.RouteId);
			for (int i = 0; i < list.Count; i++)
			{
				Instrument routeInstrument = list[i];
				if (routeInstrument != null)
				{
					routeInstrument.RouteName = route.Name;
					routeInstrument.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
					if (route.IsInfo)
					{
						routeInstrument.InstrumentDayBarMessageUpdateMode = route.InstrumentDayBarMessageUpdateMode;
					}
				}
			}
			OptionStore.ApplyRouteUpdate(route);
			List<Instrument> list2 = GetSourceInstrumentsByRoute(route.RouteId);
			for (int j = 0; j < list2.Count; j++)
			{
				Instrument sourceInstrument = list2[j];
				if (sourceInstrument != null && route.IsInfo)
				{
					sourceInstrument.DataSourceCalculator.aobc(route.InstrumentDayBarMessageUpdateMode);
				}
			}
		}

		/// <summary>
		/// Differs from ApplyRouteChange: the day-bar mode is set on every route instrument and
		/// source calculator regardless of IsInfo, and the option store gets ApplyRouteRefresh.
		/// </summary>
		internal void ApplyRouteUpdate(com.TalnoNor.Trading.cache.Route route)
		{
			List<Instrument> list = GetInstrumentsByRoute(route.RouteId);
			for (int i = 0; i < list.Count; i++)
			{
				Instrument routeInstrument = list[i];
				if (routeInstrument != null)
				{
					routeInstrument.RouteName = route.Name;
					routeInstrument.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
					routeInstrument.InstrumentDayBarMessageUpdateMode = route.InstrumentDayBarMessageUpdateMode;
				}
			}
			OptionStore.ApplyRouteRefresh(route);
			List<Instrument> list2 = GetSourceInstrumentsByRoute(route.RouteId);

			for (int j = 0; j < list2.Count; j++)
			{
				list2[j]?.DataSourceCalculator.aobc(route.InstrumentDayBarMessageUpdateMode);
			}
		}

		/// <summary>
		/// Null, empty and already-recorded exchanges are ignored.
		/// </summary>
		public void AddExchange(string exchange)
		{
			if (!string.IsNullOrEmpty(exchange) && !exchanges.Contains(exchange))
			{
				exchanges.Add(exchange);
			}
		}

		/// <summary>
		/// Applies the limits to every instrument with tradable id baip. If the first of them has a
		/// continuous contract, instruments under its continuous tradable id get the limits too;
		/// only that first instrument is checked.
		/// </summary>
		internal void ProcessInstrumentLimits(am.InstrumentLimitsMessage message)
		{
			List<Instrument> list = GetInstrumentsByTradableId(message.baip);
			list.ForEach(delegate(Instrument x)
			{
				x.Limits.WAUB(message);
			});
			Instrument first = list.FirstOrDefault();
			if (first == null || !first.HaveContiniousContract)
			{
				return;
			}
			string continiousTradableId = first.InstrumentDescription.GetContiniousTradableId();
			GetInstrumentsByTradableId(continiousTradableId).ForEach(delegate(Instrument x)
			{
				x.Limits.WAUB(message);
			});
		}

		/// <summary>
		/// Rebroadcasts the option store's event as a one-element array with dataCache as sender.
		/// </summary>
		private void OnOptionInstrumentAdded(Instrument instr)
		{
			OnAddOptionInstrument?.Invoke(dataCache, new Instrument[] { instr });
		}
	}
}
