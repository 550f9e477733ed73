/*
 * Keeps an in-memory index of trading instruments built from instrument messages. Each instrument
 * can be reached by tradable id and route, by instrument id and route, by route, by trading
 * session, and by data-source route and tradable id. CreateInstrument expands a message into
 * per-route instruments. ApplyInstrumentMessage then either registers a new instrument in every
 * index and raises the add event, or updates the instance already held and raises the update
 * event. Lookups read these indexes first and, when NonFixedList is set, fall back to
 * nonFixedCache, sometimes asking it for the missing instruments and then reading the indexes
 * again. Option instruments live in a separate InstrumentRegistry, whose add and remove
 * notifications are re-raised as this class's option events, and a sorted snapshot of all
 * instruments is cached until a new registration marks it stale.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorbeVik.Cache.Instruments;
using Trading.Orders;
using bq;
using hr;
using hv;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Instrument = Trading.Orders.Instrument;
using InstrumentMessage = com.TalnoNor.Trading.message.InstrumentMessage;

namespace App.Trading.MultiInstruments
{
    using Session = com.TalnoNor.Trading.cache.Session;
	/// <summary>
	/// Implements both repository interfaces over the same set of indexes. The constructor wires
	/// the option registry's events before any instrument is loaded.
	/// </summary>
	public class InstrumentCache2 : IInstrumentRepository, bq.IInstrumentProvider
	{
		/// <summary>
		/// Secondary loader used only when NonFixedList is true. Several callers request data from
		/// it and then re-read instrumentsByTradableId or instrumentsByInstrumentId, so they only
		/// see a result if that request path registers instruments in this instance.
		/// </summary>
		private readonly InstrumentCache.InstrumentCache2 nonFixedCache;

		private readonly InstrumentCache.InstrumentRegistry instrumentRegistry;

		/// <summary>
		/// Route id, then tradable id, then instrument. AddByRoute never overwrites, so the first
		/// instrument registered for a pair stays.
		/// </summary>
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> instrumentsByRoute = new ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>();

		/// <summary>
		/// Primary index: tradable id, then route id, then instrument. Whether a (tradable id,
		/// route) pair is already present here decides if a message creates a new instrument or
		/// updates an existing one.
		/// </summary>
		private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, Instrument>> instrumentsByTradableId = new ConcurrentDictionary<string, ConcurrentDictionary<int, Instrument>>();

		/// <summary>
		/// Instrument id, then route, then tradable id. Several tradable ids can share one
		/// instrument id, so a route entry can hold many instruments.
		/// </summary>
		private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>> instrumentsByInstrumentId = new ConcurrentDictionary<string, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>>();

		/// <summary>
		/// Keyed by the message's TradingSessionsId, then route, then tradable id.
		/// ProcessTradeSessionSwitch and UpdateSessionInstruments read it.
		/// </summary>
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>> instrumentsBySession = new ConcurrentDictionary<int, ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>>();

		/// <summary>
		/// Keyed by the data-source route, then the data-source tradable id; the innermost key is
		/// the instrument's own tradable id. Every instrument fed from the same source is therefore
		/// listed together (see AddByDataSource for how -1 values are resolved).
		/// </summary>
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>>> instrumentsByDataSource = new ConcurrentDictionary<int, ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>>>();

		private readonly hv.DataCache2 dataCache;

		/// <summary>
		/// Distinct exchange names collected as instruments register. AddExchange keeps it free of
		/// duplicates by checking before adding.
		/// </summary>
		private readonly System.Collections.Concurrent.ConcurrentBag<string> exchanges = new System.Collections.Concurrent.ConcurrentBag<string>();

		/// <summary>
		/// Backing delegate for OnUpdateInstrumentEvent. It is invoked by OnUpdateInstrument.
		/// </summary>
		private hv.UpdateInstrumentHandler updateInstrumentHandler;

		/// <summary>
		/// Backing delegate for OnAddInstrument. It is invoked from ApplyInstrumentMessage for
		/// newly registered instruments.
		/// </summary>
		private hv.AddInstrumentHandler addInstrumentHandler;

		private System.Action<hv.DataCache2, Instrument> addOptionInstrumentHandler;

		private System.Action<hv.DataCache2, Instrument> removeOptionInstrumentHandler;

		/// <summary>
		/// When true, lookups that miss the local indexes fall back to nonFixedCache. Only internal
		/// code can set it.
		/// </summary>
		private bool nonFixedList;

		/// <summary>
		/// When true, GetInstrumentListByType returns a copy of sortedInstruments instead of
		/// rebuilding it. RegisterInstrument resets it to false for every newly indexed instrument.
		/// </summary>
		private bool sortedListValid;

		private System.Collections.Generic.List<Instrument> sortedInstruments;

		/// <summary>
		/// Exposed as ContractCache and emptied by ClearCache.
		/// </summary>
		private readonly InstrumentLists.ListCache listCache = new InstrumentLists.ListCache();

		/// <summary>
		/// Subscription uses a lock-free compare-and-swap loop instead of a lock: read the current
		/// delegate, build the combined one, and store it only if the field still holds what was
		/// read.
		/// </summary>
		public event hv.UpdateInstrumentHandler OnUpdateInstrumentEvent
		{
			add
			{
				hv.UpdateInstrumentHandler handler = updateInstrumentHandler;
				hv.UpdateInstrumentHandler value2;
				do
				{
					value2 = handler;
					hv.UpdateInstrumentHandler value3 = (hv.UpdateInstrumentHandler)System.Delegate.Combine(value2, value);
					// CompareExchange returns the value it found in the field. If another thread
					// changed the field after it was read, that value differs from value2, so the
					// loop retries from the newer delegate and neither subscription is lost.
					handler = System.Threading.Interlocked.CompareExchange(ref updateInstrumentHandler, value3, value2);
				}
				while (handler != value2);
			}
			remove
			{
				hv.UpdateInstrumentHandler handler = updateInstrumentHandler;
				hv.UpdateInstrumentHandler value2;
				do
				{
					value2 = handler;
					hv.UpdateInstrumentHandler value3 = (hv.UpdateInstrumentHandler)System.Delegate.Remove(value2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref updateInstrumentHandler, value3, value2);
				}
				while (handler != value2);
			}
		}

		/// <summary>
		/// Same compare-and-swap subscription pattern, for the handler that ApplyInstrumentMessage
		/// calls with each newly registered instrument.
		/// </summary>
		public event hv.AddInstrumentHandler OnAddInstrument
		{
			add
			{
				hv.AddInstrumentHandler handler = addInstrumentHandler;
				hv.AddInstrumentHandler value2;
				do
				{
					value2 = handler;
					hv.AddInstrumentHandler value3 = (hv.AddInstrumentHandler)System.Delegate.Combine(value2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref addInstrumentHandler, value3, value2);
				}
				while (handler != value2);
			}
			remove
			{
				hv.AddInstrumentHandler handler = addInstrumentHandler;
				hv.AddInstrumentHandler value2;
				do
				{
					value2 = handler;
					hv.AddInstrumentHandler value3 = (hv.AddInstrumentHandler)System.Delegate.Remove(value2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref addInstrumentHandler, value3, value2);
				}
				while (handler != value2);
			}
		}

		/// <summary>
		/// Same compare-and-swap pattern. OnInstrumentAdded invokes this handler when the
		/// InstrumentRegistry reports an added instrument.
		/// </summary>
		public event System.Action<hv.DataCache2, Instrument> OnAddOptionInstrument
		{
			add
			{
				System.Action<hv.DataCache2, Instrument> action = addOptionInstrumentHandler;
				System.Action<hv.DataCache2, Instrument> value2;
				do
				{
					value2 = action;
					System.Action<hv.DataCache2, Instrument> value3 = (System.Action<hv.DataCache2, Instrument>)System.Delegate.Combine(value2, value);
					action = System.Threading.Interlocked.CompareExchange(ref addOptionInstrumentHandler, value3, value2);
				}
				while (action != value2);
			}
			remove
			{
				System.Action<hv.DataCache2, Instrument> action = addOptionInstrumentHandler;
				System.Action<hv.DataCache2, Instrument> value2;
				do
				{
					value2 = action;
					System.Action<hv.DataCache2, Instrument> value3 = (System.Action<hv.DataCache2, Instrument>)System.Delegate.Remove(value2, value);
					action = System.Threading.Interlocked.CompareExchange(ref addOptionInstrumentHandler, value3, value2);
				}
				while (action != value2);
			}
		}

		/// <summary>
		/// Same compare-and-swap pattern. OnInstrumentRemoved invokes this handler when the
		/// InstrumentRegistry reports a removed instrument.
		/// </summary>
		public event System.Action<hv.DataCache2, Instrument> OnRemoveOptionInstrument
		{
			add
			{
				System.Action<hv.DataCache2, Instrument> action = removeOptionInstrumentHandler;
				System.Action<hv.DataCache2, Instrument> value2;
				do
				{
					value2 = action;
					System.Action<hv.DataCache2, Instrument> value3 = (System.Action<hv.DataCache2, Instrument>)System.Delegate.Combine(value2, value);
					action = System.Threading.Interlocked.CompareExchange(ref removeOptionInstrumentHandler, value3, value2);
				}
				while (action != value2);
			}
			remove
			{
				System.Action<hv.DataCache2, Instrument> action = removeOptionInstrumentHandler;
				System.Action<hv.DataCache2, Instrument> value2;
				do
				{
					value2 = action;
					System.Action<hv.DataCache2, Instrument> value3 = (System.Action<hv.DataCache2, Instrument>)System.Delegate.Remove(value2, value);
					action = System.Threading.Interlocked.CompareExchange(ref removeOptionInstrumentHandler, value3, value2);
				}
				while (action != value2);
			}
		}

		internal InstrumentLists.ListCache ContractCache
		{
			get
			{
				return this.listCache;
			}
		}

		internal InstrumentCache.InstrumentRegistry InstrumentLookup
		{
			get
			{
				return this.instrumentRegistry;
			}
		}

		/// <summary>
		/// The registry and nonFixedCache both receive this instance along with dataCache. The
		/// registry's add and remove events are hooked here so they are forwarded from the start.
		/// </summary>
		public InstrumentCache2(hv.DataCache2 dataCache)
		{
			this.dataCache = dataCache;
			this.instrumentRegistry = new InstrumentCache.InstrumentRegistry(dataCache, this);
			this.InstrumentLookup.InstrumentAdded += new System.Action<Instrument>(this.OnInstrumentAdded);
			this.InstrumentLookup.InstrumentRemoved += new System.Action<Instrument>(this.OnInstrumentRemoved);
			this.nonFixedCache = new InstrumentCache.InstrumentCache2(dataCache, this);
		}

		public System.Collections.Generic.List<Instrument> GenerateContractOptions(Instrument option)
		{
			return this.InstrumentLookup.BuildContractOptions(option);
		}

		/// <summary>
		/// Lookup order: local index, then (only when NonFixedList is set and the data cache is
		/// connected) nonFixedCache's own task, then the continuous-contract fallback. On the
		/// nonFixedCache path the continuous fallback is skipped, because that task is returned
		/// directly.
		/// </summary>
		public System.Threading.Tasks.Task<Instrument> GetByDescriptionAsync(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return System.Threading.Tasks.Task.FromResult<Instrument>(null);
			}
			Instrument byDescription = this.FindCachedInstrument(instrumentDescription);
			if (byDescription == null && this.NonFixedList && this.dataCache.IsConnected)
			{
				return this.nonFixedCache.GetInstrumentAsync(instrumentDescription);
			}
			// For a continuous tradable id, picks the first instrument with the same InstrumentId
			// whose IsContiniousContract is true. GetInstrumentsByInstrumentId enumerates
			// dictionaries, so when several match, which one comes first is not defined.
			if (byDescription == null && InstrumentDescription.IsContiniousTradableId(instrumentDescription.TradableId))
			{
				byDescription = this.GetInstrumentsByInstrumentId(instrumentDescription.InstrumentId).FirstOrDefault((Instrument instr) => instr.IsContiniousContract);
			}
			return System.Threading.Tasks.Task.FromResult<Instrument>(byDescription);
		}

		/// <summary>
		/// Three-step fallback. First a full GetByDescription; then any route registered for the
		/// tradable id; then a name search in nonFixedCache. The name search runs even when
		/// NonFixedList is false.
		/// </summary>
		public Instrument GetForLookupByDescription(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return null;
			}
			Instrument byDescription = this.GetByDescription(instrumentDescription);
			if (byDescription != null)
			{
				return byDescription;
			}
			ConcurrentDictionary<int, Instrument> concurrentDictionary;
			if (this.instrumentsByTradableId.TryGetValue(instrumentDescription.TradableId, out concurrentDictionary))
			{
				// Snapshots the route map's values and takes the first one, so when the requested
				// route is missing the instrument comes from an arbitrary other route.
				List<Instrument> list = new List<Instrument>((IEnumerable<Instrument>)concurrentDictionary.Values).ToList();
				if (list.Count > 0)
				{
					return list[0];
				}
			}
			if (!string.IsNullOrEmpty(instrumentDescription.InstrumentName))
			{
				return this.GetNonFixedInstrument(instrumentDescription.InstrumentName, false);
			}
			return null;
		}

		/// <summary>
		/// Wraps the synchronous lookup in a completed task; no work runs asynchronously.
		/// </summary>
		public System.Threading.Tasks.Task<Instrument> GetForLookupByDescriptionAsync(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return System.Threading.Tasks.Task.FromResult<Instrument>(null);
			}
			return System.Threading.Tasks.Task.FromResult<Instrument>(this.GetForLookupByDescription(instrumentDescription));
		}

		/// <summary>
		/// Synchronous counterpart of GetByDescriptionAsync. Unlike the async version, a miss in
		/// nonFixedCache still falls through to the continuous-contract check.
		/// </summary>
		public Instrument GetByDescription(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription == null)
			{
				return null;
			}
			Instrument byDescription = this.FindCachedInstrument(instrumentDescription);
			if (byDescription == null && this.NonFixedList && this.dataCache.IsConnected)
			{
				byDescription = this.nonFixedCache.GetInstrumentForDescription(instrumentDescription);
			}
			if (byDescription == null && InstrumentDescription.IsContiniousTradableId(instrumentDescription.TradableId))
			{
				byDescription = this.GetInstrumentsByInstrumentId(instrumentDescription.InstrumentId).FirstOrDefault((Instrument instr) => instr.IsContiniousContract);
			}
			return byDescription;
		}

		/// <summary>
		/// Tries the requested description, then the default description, then the first non-Fake
		/// instrument of any type in sorted order. It returns null only if all three find nothing.
		/// </summary>
		public Instrument GetByDescriptionOrDefault(InstrumentDescription desc)
		{
			return this.GetByDescription(desc) ?? this.GetByDescription(InstrumentDescription.DefaultInstrumentDescription) ?? this.getSortedInstruments(gi.InstrumentTypeFlags.All).Find((Instrument ins) => ins.OptionType != OptionTypeEnum.Fake);
		}

		/// <summary>
		/// Portfolio descriptions go to MultiInstruments. All others need an exact (tradable id,
		/// route) match, and in admin mode route key -200 under the same tradable id is also tried.
		/// </summary>
		internal Instrument FindCachedInstrument(InstrumentDescription instrumentDescription)
		{
			if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO)
			{
				return MultiInstruments.FindInstrument(instrumentDescription);
			}
			// ConcurrentDictionary throws on a null key, so a null TradableId has to be answered
			// before the lookup below.
			if (instrumentDescription.TradableId == null)
			{
				return null;
			}
			ConcurrentDictionary<int, Instrument> concurrentDictionary;
			if (this.instrumentsByTradableId.TryGetValue(instrumentDescription.TradableId, out concurrentDictionary))
			{
				Instrument instrument;
				if (concurrentDictionary.TryGetValue(instrumentDescription.RouteId, out instrument))
				{
					return instrument;
				}
				Instrument allRoutesInstrument;
				if (Utils.IsAdminMode && concurrentDictionary.TryGetValue(-200, out allRoutesInstrument))
				{
					return allRoutesInstrument;
				}
			}
			return null;
		}

		/// <summary>
		/// Filters the sorted list of all instruments. OPTIONS are kept only when the Options flag
		/// is set and FORWARD only when the Forwards flag is set; every other type always passes.
		/// Example: with only Options set, an OPTIONS and a FUTURES instrument are kept and a
		/// FORWARD one is dropped.
		/// </summary>
		public System.Collections.Generic.List<Instrument> getSortedInstruments(gi.InstrumentTypeFlags lookupInstrumentType)
		{
			bool flag = lookupInstrumentType.HasFlag(gi.InstrumentTypeFlags.Options);
			bool flag2 = lookupInstrumentType.HasFlag(gi.InstrumentTypeFlags.Forwards);
			System.Collections.Generic.List<Instrument> list = new System.Collections.Generic.List<Instrument>();
			foreach (Instrument current in this.GetInstrumentListByType())
			{
				if (current != null)
				{
					if (flag || current.InstrType != InstrumentTypeEnum.OPTIONS)
					{
						if (flag2 || current.InstrType != InstrumentTypeEnum.FORWARD)
						{
							list.Add(current);
						}
					}
				}
			}
			return list;
		}

		public System.Collections.Generic.List<Instrument> GetOptions(InstrumentCache.OptionFilter filter)
		{
			return this.InstrumentLookup.FindInstruments(filter);
		}

		public bool NonFixedList
		{
			get
			{
				return this.nonFixedList;
			}
			internal set
			{
				this.nonFixedList = value;
			}
		}

		/// <summary>
		/// This and the next four NonFixed helpers forward straight to nonFixedCache without
		/// consulting the local indexes.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentStrikes(long contractID, Instrument baseOptInstrument, string filter)
		{
			return this.nonFixedCache.LoadStrikeInstruments(contractID, baseOptInstrument, filter);
		}

		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentExpDates(bq.LookupParams param)
		{
			return this.nonFixedCache.GetUnsupportedInstruments(param);
		}

		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentContracts(bq.LookupParams param)
		{
			return this.nonFixedCache.GetDisabledInstruments(param);
		}

		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentList(System.Threading.WaitCallback callback, System.Threading.CancellationToken cancellationToken, string filterName = "", System.Collections.Generic.List<string> exchanges = null, System.Collections.Generic.List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false, byte? delivery = default, bool isSymbolLookup = false)
		{
			return this.nonFixedCache.FindInstruments(callback, cancellationToken, filterName, exchanges, instrumentTypes, generateStrikes, OptionMasterLookupMode, delivery, isSymbolLookup);
		}

		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentListByAssetName(string assetName)
		{
			return this.nonFixedCache.GetInstrumentsForAsset(assetName);
		}

		public Instrument GetNonFixedInstrument(string instrumentName, bool useDisplayName = false)
		{
			return this.nonFixedCache.FindInstrumentByName(instrumentName, useDisplayName);
		}

		/// <summary>
		/// Converts the numeric tradable id to its string key and checks the local index first.
		/// Only a miss reaches nonFixedCache.
		/// </summary>
		public Instrument GetNonFixedInstrumentByTradableIdRouteId(long tradableID, int routeID)
		{
			Instrument instrumentByTradableIdRouteId = this.GetInstrumentByTradableIdRouteId(tradableID.ToString(), routeID);
			if (instrumentByTradableIdRouteId != null)
			{
				return instrumentByTradableIdRouteId;
			}
			return this.nonFixedCache.FindInstrumentByTradableId(tradableID, routeID);
		}

		/// <summary>
		/// Falls back in three steps: exact route; then any instrument for the tradable id whose
		/// QuoteRouteId equals the route; then the first instrument at all. Example: route 5
		/// requested, instruments on route 7 (quote route 5) and route 9 → the route 7 instrument
		/// is returned.
		/// </summary>
		public Instrument GetBestMatchNonFixedInstrumentByTradableId(long tradableID, int routeID)
		{
			Instrument instrument = this.GetNonFixedInstrumentByTradableIdRouteId(tradableID, routeID);
			if (instrument != null)
			{
				return instrument;
			}
			System.Collections.Generic.List<Instrument> nonFixedInstrumentsByTradableID = this.GetNonFixedInstrumentsByTradableID(tradableID.ToString());
			return nonFixedInstrumentsByTradableID.FirstOrDefault((Instrument i) => i.QuoteRouteId == routeID) ?? nonFixedInstrumentsByTradableID.FirstOrDefault<Instrument>();
		}

		/// <summary>
		/// On a local miss with NonFixedList set, asks nonFixedCache for the id and then reads the
		/// index again. An id that does not parse as a long returns an empty list without any
		/// request.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentsByTradableID(string tradableID)
		{
			System.Collections.Generic.List<Instrument> instrumentsByTradableId = this.GetInstrumentsByTradableId(tradableID);
			if (instrumentsByTradableId.Count > 0 || !this.NonFixedList)
			{
				return instrumentsByTradableId;
			}
			long num;
			if (!long.TryParse(tradableID, out num))
			{
				return new System.Collections.Generic.List<Instrument>();
			}
			this.nonFixedCache.RequestInstrumentByTradableId(num);
			return this.GetInstrumentsByTradableId(tradableID);
		}

		/// <summary>
		/// Resolves cached ids first and collects the misses, so nonFixedCache gets a single
		/// batched request. The result has keys only for ids that resolved; ids still missing after
		/// the request are simply absent.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>> GetNonFixedInstrumentsByTradableIDs(System.Collections.Generic.List<string> tradableIDs)
		{
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>> dictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>>();
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			foreach (string text in tradableIDs)
			{
				System.Collections.Generic.List<Instrument> instrumentsByTradableId = this.GetInstrumentsByTradableId(text);
				if (instrumentsByTradableId.Count > 0)
				{
					dictionary[text] = instrumentsByTradableId;
				}
				else
				{
					list.Add(text);
				}
			}
			if (!this.NonFixedList)
			{
				return dictionary;
			}
			this.nonFixedCache.RequestInstrumentsByTradableIds(list, System.Threading.CancellationToken.None);
			foreach (string text2 in list)
			{
				System.Collections.Generic.List<Instrument> instrumentsByTradableId2 = this.GetInstrumentsByTradableId(text2);
				if (instrumentsByTradableId2.Count > 0)
				{
					dictionary[text2] = instrumentsByTradableId2;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Async batch version. Cancellation is checked once per id, and a cancelled call returns
		/// an empty dictionary, so partial results are discarded.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>>> GetNonFixedInstrumentsByTradableIDsAsync(System.Collections.Generic.List<string> tradableIDs, System.Threading.CancellationToken token)
		{
			Dictionary<string, System.Collections.Generic.List<Instrument>> dictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>>();
			List<string> NFTradIDs = new System.Collections.Generic.List<string>();
			foreach (string text2 in tradableIDs)
			{
				if (token.IsCancellationRequested)
				{
					return new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>>();
				}
				List<Instrument> instrumentsByTradableId = this.GetInstrumentsByTradableId(text2);
				if (instrumentsByTradableId.Count > 0)
				{
					dictionary[text2] = instrumentsByTradableId;
				}
				else
				{
					NFTradIDs.Add(text2);
				}
			}
			if (!this.NonFixedList)
			{
				return dictionary;
			}
			// The batched request runs on the thread pool so the caller's thread is not held while
			// it runs. The token is passed through to the request.
			await System.Threading.Tasks.Task.Run(delegate ()
			{
				this.nonFixedCache.RequestInstrumentsByTradableIds(NFTradIDs, token);
			});
			foreach (string text3 in NFTradIDs)
			{
				if (token.IsCancellationRequested)
				{
					return new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Instrument>>();
				}
				List<Instrument> instrumentsByTradableId2 = this.GetInstrumentsByTradableId(text3);
				if (instrumentsByTradableId2.Count > 0)
				{
					dictionary[text3] = instrumentsByTradableId2;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// The message returned by GetInstrumentMessage is discarded. The method relies on
		/// re-reading the instrument-id index afterwards.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetNonFixedInstrumentsByInstrumentId(string instrumentId)
		{
			System.Collections.Generic.List<Instrument> instrumentsByInstrumentId = this.GetInstrumentsByInstrumentId(instrumentId);
			if (instrumentsByInstrumentId.Count > 0 || !this.NonFixedList)
			{
				return instrumentsByInstrumentId;
			}
			this.nonFixedCache.GetInstrumentMessage(instrumentId, -1);
			return this.GetInstrumentsByInstrumentId(instrumentId);
		}

		/// <summary>
		/// In non-fixed mode, searches nonFixedCache by pattern across the listed instrument types,
		/// keeps only the results that resolve through GetByDescription, and orders them by type
		/// group. Otherwise it does a case-insensitive substring match over every locally sorted
		/// instrument.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetInstrumentsByDisplayName(string pattern)
		{
			System.Collections.Generic.List<Instrument> list = new System.Collections.Generic.List<Instrument>();
			if (string.IsNullOrEmpty(pattern))
			{
				return list;
			}
			if (this.NonFixedList)
			{
				System.Collections.Generic.List<InstrumentTypeEnum> list2 = new System.Collections.Generic.List<InstrumentTypeEnum>
				{
					InstrumentTypeEnum.CFD_INDEX,
					InstrumentTypeEnum.FUTURES,
					InstrumentTypeEnum.FOREX,
					InstrumentTypeEnum.INDICES,
					InstrumentTypeEnum.CRYPTO_CCY,
					InstrumentTypeEnum.SPREADBET,
					InstrumentTypeEnum.EQUITIES,
					InstrumentTypeEnum.CFD_FUTURES,
					InstrumentTypeEnum.FIXED_INCOME,
					InstrumentTypeEnum.ETF,
					InstrumentTypeEnum.TBILL,
					InstrumentTypeEnum.SPOT,
					InstrumentTypeEnum.FORWARD,
					InstrumentTypeEnum.CORPORATE,
					InstrumentTypeEnum.OPTIONS,
					InstrumentTypeEnum.FUND
				};
				System.Collections.Generic.List<Instrument> nonFixedInstrumentList = this.GetNonFixedInstrumentList(null, System.Threading.CancellationToken.None, pattern, null, list2, true, false, default(byte?), false);
				foreach (Instrument nonFixedInstrument in nonFixedInstrumentList)
				{
					Instrument byDescription = this.GetByDescription(nonFixedInstrument.InstrumentDescription);
					if (byDescription != null)
					{
						list.Add(byDescription);
					}
				}
				list = this.SortByInstrumentType(list);
			}
			else
			{
				// Both sides are upper-cased so Contains matches regardless of case; for example
				// "eur" matches a display name "EUR/USD".
				string pattern2 = pattern.ToUpper();
				System.Collections.Generic.List<Instrument> instrumentListByType = this.GetInstrumentListByType();
				foreach (Instrument current in instrumentListByType)
				{
					if (current.DisplayName.ToUpper().Contains(pattern2))
					{
						list.Add(current);
					}
				}
			}
			return list;
		}

		public hr.InstrumentInfo GetNonFixedInstrumentInfo(Instrument instrument)
		{
			return this.nonFixedCache.GetInstrumentDetails(instrument);
		}

		/// <summary>
		/// Flattens the route layer under the session, returning every instrument of that session
		/// across all routes.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetInstrumentsBySession(int sessionId)
		{
			System.Collections.Generic.List<Instrument> list = new System.Collections.Generic.List<Instrument>();
			ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsBySession.TryGetValue(sessionId, out concurrentDictionary))
			{
				return list;
			}

			foreach (ConcurrentDictionary<string, Instrument> current in new System.Collections.Generic.List<ConcurrentDictionary<string, Instrument>>(concurrentDictionary.Values))
			{
				list.AddRange(current.Values);
			}

			return list;
		}

		/// <summary>
		/// Returns a copy of the cached list while it is valid. Otherwise it gathers every
		/// instrument in the tradable-id index plus every option in the registry, sorts them, and
		/// stores the result as the new cache.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetInstrumentListByType()
		{
			if (this.sortedListValid)
			{
				return new System.Collections.Generic.List<Instrument>(this.sortedInstruments);
			}
			List<Instrument> list = new List<Instrument>();
			foreach (ConcurrentDictionary<int, Instrument> current in new System.Collections.Generic.List<ConcurrentDictionary<int, Instrument>>(this.instrumentsByTradableId.Values))
			{
				list.AddRange(current.Values);
			}
			list.AddRange(this.InstrumentLookup.FindInstruments(InstrumentCache.OptionFilter.All));

			System.Collections.Generic.List<Instrument> result = this.SortByInstrumentType(list);
			this.sortedInstruments = result;
			this.sortedListValid = true;
			return result;
		}

		/// <summary>
		/// Groups instruments by GroupId and sorts each group with InstrumentComparer. The groups
		/// are then concatenated in the order of dataCache.InstrumentTypes.Items. Example: types
		/// ordered [group 3, group 1] with instruments in groups 1, 3, 3 and 7 → both group 3
		/// instruments, then the group 1 one; group 7 is absent from the result.
		/// </summary>
		private System.Collections.Generic.List<Instrument> SortByInstrumentType(System.Collections.Generic.List<Instrument> unsortedInstrumentsList)
		{
			Dictionary<int, List<Instrument>> dictionary = new Dictionary<int, List<Instrument>>();
			foreach (Instrument current in unsortedInstrumentsList)
			{
				List<Instrument> list;
				if (!dictionary.TryGetValue(current.GroupId, out list))
				{
					dictionary[current.GroupId] = (list = new List<Instrument>());
				}
				list.Add(current);
			}
			foreach (List<Instrument> current2 in dictionary.Values)
			{
				current2.Sort(new InstrumentCache.InstrumentComparer());
			}
			System.Collections.Generic.List<InstrumentType> list2 = new System.Collections.Generic.List<InstrumentType>(this.dataCache.InstrumentTypes.Items);
			List<Instrument> list3 = new List<Instrument>();
			for (int i = 0; i < list2.Count; i++)
			{
				List<Instrument> collection;
				if (dictionary.TryGetValue(list2[i].GroupId, out collection))
				{
					list3.AddRange(collection);
				}
			}
			return list3;
		}

		/// <summary>
		/// Returns null when either dataCache or its Portfolios is null.
		/// </summary>
		public IInstrumentListManager MultiInstruments
		{
			get
			{
				return this.dataCache?.Portfolios?.MultiInstruments;
			}
		}

		/// <summary>
		/// Non-futures return their own description. For futures, it looks up tradable id "-" plus
		/// the original on the same route (tradable id "123" becomes key "-123") and returns that
		/// instrument's description, or null if none is registered.
		/// </summary>
		public InstrumentDescription GetCorrectInstrumentNameForContiniouseContract(Instrument underlier)
		{
			if (underlier == null)
			{
				return null;
			}
			InstrumentDescription result = underlier?.InstrumentDescription;
			if (underlier.InstrType != InstrumentTypeEnum.FUTURES)
			{
				return result;
			}
			Instrument instrumentByTradableIdRouteId = this.GetInstrumentByTradableIdRouteId("-" + result.TradableId, underlier.RouteId);
			return instrumentByTradableIdRouteId?.InstrumentDescription;
		}

		/// <summary>
		/// Candidates are taken from the instrument id on the given route, or on any route if that
		/// is empty. When underlierTradableID is given, only non-continuous instruments with
		/// exactly that tradable id are kept. A single candidate is returned as is; with several,
		/// the first tradable-route non-continuous one is preferred, otherwise the first.
		/// </summary>
		public Instrument FindUnderlier(string instrumentID, int routeID, string underlierTradableID)
		{
			System.Collections.Generic.List<Instrument> list = this.FindInstrumentsByInstrumentIdRoute(instrumentID, routeID);
			if (list.Count == 0)
			{
				list = this.GetInstrumentsByInstrumentId(instrumentID);
			}
			if (list.Count == 0)
			{
				return null;
			}
			if (!string.IsNullOrEmpty(underlierTradableID))
			{
				list = list.Where((Instrument x) => x.TradableId == underlierTradableID && !x.IsContiniousContract).ToList<Instrument>();
				if (list.Count == 0)
				{
					return null;
				}
			}
			if (list.Count == 1)
			{
				return list[0];
			}
			return list.FirstOrDefault((Instrument i) => i.RouteIsTradable && !i.IsContiniousContract) ?? list.First<Instrument>();
		}

		public Instrument GetInstrumentByTradableIdRouteId(string tradableID, int routeID)
		{
			ConcurrentDictionary<int, Instrument> concurrentDictionary;
			Instrument result;
			if (this.instrumentsByTradableId.TryGetValue(tradableID, out concurrentDictionary) && concurrentDictionary.TryGetValue(routeID, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// The data-source index is keyed route first, then tradable id. The result lists every
		/// instrument fed from that source pair.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetSourcesInstrumentsByTradableIdRouteId(string tradableID, int routeID)
		{
			ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			ConcurrentDictionary<string, Instrument> concurrentDictionary2;
			if (this.instrumentsByDataSource.TryGetValue(routeID, out concurrentDictionary) && concurrentDictionary.TryGetValue(tradableID, out concurrentDictionary2))
			{
				return new List<Instrument>(concurrentDictionary2.Values);
			}
			return new List<Instrument>();
		}

		public System.Collections.Generic.List<Instrument> GetSourceInstrumentsByRoute(int routeID)
		{
			ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsByDataSource.TryGetValue(routeID, out concurrentDictionary))
			{
				return new List<Instrument>();
			}
			List<Instrument> list = new List<Instrument>();
			foreach (ConcurrentDictionary<string, Instrument> current in new System.Collections.Generic.List<ConcurrentDictionary<string, Instrument>>(concurrentDictionary.Values))
			{
				list.AddRange(current.Values);
			}
			return list;
		}

		private System.Collections.Generic.List<Instrument> FindInstrumentsByInstrumentIdRoute(string instrumentId, int routeId)
		{
			ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			ConcurrentDictionary<string, Instrument> concurrentDictionary2;
			if (this.instrumentsByInstrumentId.TryGetValue(instrumentId, out concurrentDictionary) && concurrentDictionary.TryGetValue(routeId, out concurrentDictionary2))
			{
				return new List<Instrument>(concurrentDictionary2.Values);
			}
			return new List<Instrument>();
		}

		public System.Collections.Generic.List<Instrument> GetInstrumentsByInstrumentId(string instrumentID)
		{
			List<Instrument> list = new List<Instrument>();
			ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsByInstrumentId.TryGetValue(instrumentID, out concurrentDictionary))
			{
				return list;
			}
			foreach (ConcurrentDictionary<string, Instrument> current in new System.Collections.Generic.List<ConcurrentDictionary<string, Instrument>>(concurrentDictionary.Values))
			{
				list.AddRange(current.Values);
			}

			return list;
		}

		/// <summary>
		/// Filters on each instrument's own RouteId rather than on the index's route key.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetInstrumentsByInstrumentIdRouteId(string instrumentID, int routeID)
		{
			List<Instrument> list = new List<Instrument>();
			foreach (Instrument current in this.GetInstrumentsByInstrumentId(instrumentID))
			{
				if (current.RouteId == routeID)
				{
					list.Add(current);
				}
			}
			return list;
		}

		public System.Collections.Generic.List<Instrument> GetInstrumentsByTradableId(string tradableID)
		{
			ConcurrentDictionary<int, Instrument> concurrentDictionary;
			if (!this.instrumentsByTradableId.TryGetValue(tradableID, out concurrentDictionary))
			{
				return new List<Instrument>();
			}
			return new List<Instrument>(concurrentDictionary.Values);
		}

		private System.Collections.Generic.List<Instrument> GetInstrumentsByRoute(int routeId)
		{
			ConcurrentDictionary<string, Instrument> concurrentDictionary;
			if (this.instrumentsByRoute.TryGetValue(routeId, out concurrentDictionary))
			{
				return new List<Instrument>(concurrentDictionary.Values);
			}
			return new List<Instrument>();
		}

		/// <summary>
		/// Raised only while the data cache is connected and a handler is subscribed.
		/// </summary>
		public void OnUpdateInstrument(Instrument instr)
		{
			if (this.updateInstrumentHandler != null && this.dataCache.IsConnected)
			{
				this.updateInstrumentHandler(this.dataCache, instr);
			}
		}

		public bool UpdateYieldRate(Instrument instrument)
		{
			return this.nonFixedCache.UpdateYieldRate(instrument);
		}

		public bool UpdateInstrument(Instrument instrument)
		{
			return this.nonFixedCache.RefreshInstrument(instrument);
		}

		/// <summary>
		/// Returns a snapshot; ConcurrentBag does not define an order.
		/// </summary>
		public System.Collections.Generic.List<string> GetAllExchanges()
		{
			return this.exchanges.ToList<string>();
		}

		/// <summary>
		/// Scans rows of key/value pairs, matching the keys without regard to case, and the last
		/// occurrence of a key wins. Example: [["TradableId","42"],["RouteId","7"]] looks up ("42",
		/// 7). A route that is not an int leaves the result null, and exceptions from malformed
		/// rows are logged, not thrown.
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
				string empty = string.Empty;
				string text = string.Empty;
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i][0].ToLower() == "tradableid")
					{
						empty = data[i][1];
					}
					else if (data[i][0].ToLower() == "routeid")
					{
						text = data[i][1];
					}
				}
				int routeId;
				if (!string.IsNullOrEmpty(empty) && int.TryParse(text, out routeId))
				{
					instrument = this.GetInstrumentByTradableIdRouteId(empty, routeId);
				}
			}
			catch (System.Exception ex)
			{
				Utils.Log(ex);
			}
		}

		/// <summary>
		/// A real option already in the registry is returned immediately. A Fake one is not
		/// returned; the code goes on to the checks and looks it up again.
		/// </summary>
		public Instrument GetOptionInstrument(InstrumentDescription instrumentDescription)
		{
			string instrumentId = instrumentDescription.InstrumentId;
			int routeId = instrumentDescription.RouteId;
			string underlierInstrumentID = instrumentDescription.UnderlierInstrumentID;
			string underlierContractTradableId = instrumentDescription.UnderlierContractTradableId;

			Instrument option = this.InstrumentLookup.GetOptionForContract(instrumentId, routeId, underlierContractTradableId);
			if (option != null && option.OptionType != OptionTypeEnum.Fake)
			{
				return option;
			}
			// When no option was found, it gives up unless the underlier is known, either locally
			// or through a nonFixedCache message.
			if (option == null && this.FindUnderlier(underlierInstrumentID, routeId, underlierContractTradableId) == null && this.nonFixedCache.GetInstrumentMessage(underlierInstrumentID, -1) == null)
			{
				return null;
			}
			if (this.nonFixedCache.GetInstrumentMessage(instrumentId, -1) == null)
			{
				return null;
			}
			// Route -1 means no specific route is requested. Without an underlier contract any
			// instrument with the id is returned; with one, the option for that contract is looked
			// up.
			if (routeId == -1)
			{
				if (string.IsNullOrEmpty(underlierContractTradableId))
				{
					return this.InstrumentLookup.GetAnyInstrument(instrumentId);
				}
				return this.InstrumentLookup.FindContractOption(instrumentId, underlierContractTradableId);
			}
			return this.InstrumentLookup.GetOptionForContract(instrumentId, routeId, underlierContractTradableId);
		}

		/// <summary>
		/// Runs the synchronous lookup on the thread pool, because it can call into nonFixedCache
		/// several times.
		/// </summary>
		public System.Threading.Tasks.Task<Instrument> GetOptionInstrumentAsync(InstrumentDescription instrumentDescription)
		{
			return Task.Run(() => GetOptionInstrument(instrumentDescription));

		}

		/// <summary>
		/// Keeps instruments whose OptionType is None (which excludes Fake) with a matching option
		/// id and route. When a contract tradable id is given, it also requires
		/// ForwardBaseInstrument to have that tradable id. The query is deferred and evaluated once
		/// at ToList.
		/// </summary>
		public List<Instrument> GetStrikes(string optionInstrumentId, int optionRouteId, string contractTradableId = null)
		{
			IEnumerable<Instrument> items = from ins in this.getSortedInstruments(gi.InstrumentTypeFlags.Options)
									  where ins.OptionType == OptionTypeEnum.None && ins.InstrType == InstrumentTypeEnum.OPTIONS && ins.InstrumentId == optionInstrumentId && ins.RouteId == optionRouteId
									  select ins;
			if (!string.IsNullOrEmpty(contractTradableId))
			{
				items = from ins in items
						where ins.ForwardBaseInstrument.TradableId == contractTradableId
						select ins;
			}
			return items.ToList<Instrument>();
		}

		public System.Collections.Generic.List<Instrument> GetOptionInstruments(InstrumentCache.OptionFilter filter)
		{
			return this.InstrumentLookup.FindInstruments(filter);
		}

		/// <summary>
		/// In non-fixed mode, searches options by the underlier's SourceName (or ShortName when
		/// that is empty) and resolves each through GetOptionInstrument. Entries can be null when
		/// that resolution fails. Otherwise it returns call options whose ForwardBaseInstrument is
		/// this exact underlier instance.
		/// </summary>
		public System.Collections.Generic.List<Instrument> GetOptionsInstrumentsByUnderlierInstrument(Instrument underlierInstrument)
		{
			if (underlierInstrument == null)
			{
				return new List<Instrument>();
			}
			if (this.NonFixedList)
			{
				string filterName = !string.IsNullOrEmpty(underlierInstrument.SourceName) ? underlierInstrument.SourceName : underlierInstrument.ShortName;
				List<Instrument> list = new List<Instrument>();
				List<Instrument> nonFixedInstrumentList = this.GetNonFixedInstrumentList(null, System.Threading.CancellationToken.None, filterName, null, new System.Collections.Generic.List<InstrumentTypeEnum>
				{
					InstrumentTypeEnum.OPTIONS
				}, false, true, default(byte?), false);
				foreach (Instrument current in nonFixedInstrumentList)
				{
					// The setters below act on the value returned by GetClone, not on the found
					// instrument's own description. A futures underlier additionally pins the
					// contract tradable id.
					InstrumentDescription instrumentDescription = current.InstrumentDescription.GetClone();
					instrumentDescription.SetUnderlierInstrumentId(underlierInstrument.InstrumentId);
					if (underlierInstrument.isFutureSymbol())
					{
						instrumentDescription.SetUnderlierContractTradableId(underlierInstrument.TradableId);
					}
					list.Add(this.GetOptionInstrument(instrumentDescription));
				}
				return list;
			}
			return (from opt in this.InstrumentLookup.FindInstruments(InstrumentCache.OptionFilter.Calls)
					where opt.ForwardBaseInstrument == underlierInstrument
					select opt).ToList<Instrument>();
		}

		/// <summary>
		/// Resets the registry, nonFixedCache, all five indexes, the exchange list, the list cache
		/// and the loader's pending state. The exchange bag is drained one item at a time.
		/// </summary>
		internal void ClearCache()
		{
			this.InstrumentLookup.DisposeAll();
			this.nonFixedCache.ClearCaches();
			this.instrumentsByRoute.Clear();
			this.instrumentsByTradableId.Clear();
			this.instrumentsByInstrumentId.Clear();
			this.instrumentsBySession.Clear();
			this.instrumentsByDataSource.Clear();
			while (!this.exchanges.IsEmpty)
			{
				string text;
				this.exchanges.TryTake(out text);
			}
			this.listCache.Clear();
			InstrumentCache.InstrumentLoader.ClearPending();
		}

		/// <summary>
		/// Builds a message for every non-option instrument in the primary index, one per route.
		/// </summary>
		internal System.Collections.Generic.List<InstrumentMessage> CreateInstrumentMessages()
		{
			return (from x in this.instrumentsByTradableId.Values.SelectMany((ConcurrentDictionary<int, Instrument> x) => x.Values)
					where !x.isOptionSymbol()
					select x).Select((Instrument y) => y.CreateInstrumentMessage()).ToList<InstrumentMessage>();
		}

		/// <summary>
		/// Disposes every instrument in the primary index and then clears only that index. Any
		/// exception ends the pass quietly.
		/// </summary>
		public void DisposeAllInstruments()
		{
			try
			{
				this.instrumentsByTradableId.Values.SelectMany((ConcurrentDictionary<int, Instrument> x) => x.Values).ToList<Instrument>().ForEach(delegate (Instrument x)
				{
					x.Dispose();
				});
				this.instrumentsByTradableId.Clear();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Applies session status and exchange session name to every instrument sharing the
		/// instrument id, on all routes. Fields absent from the message are left unchanged, and an
		/// unknown id is logged as an error.
		/// </summary>
		internal void ProcessInstrumentUpdate(ap.InstrumentUpdateMessage msg)
		{
			System.Collections.Generic.List<Instrument> instrumentsByInstrumentId = this.GetInstrumentsByInstrumentId(msg.InstrumentId);
			if (instrumentsByInstrumentId.Count == 0)
			{
				Utils.Log("InstrumentUpdateMessage", "DataCache::ProcessInstrumentUpdateMessage::Can't find AggregatedInstrument instrument id: " + msg.InstrumentId + ((msg.ContractId != null) ? (" contract id: " + msg.ContractId.Value.ToString()) : ""), LogEntryType.Error);
				return;
			}
			foreach (Instrument current in instrumentsByInstrumentId)
			{
				if (msg.TradeSessionStatusId != null)
				{
					current.TradeSessionStatusId = msg.TradeSessionStatusId.Value;
				}
				if (!string.IsNullOrEmpty(msg.ExchangeSessionName))
				{
					current.ExchangeSessionName = msg.ExchangeSessionName;
				}
			}
		}

		/// <summary>
		/// The status is always overwritten, while the exchange session name changes only when the
		/// message carries one. An unknown session is logged as a warning.
		/// </summary>
		internal void ProcessTradeSessionSwitch(ap.TradeSessionSwitchMessage msg)
		{
			System.Collections.Generic.List<Instrument> list = this.GetInstrumentsBySession(msg.SessionId);
			if (list.Count == 0)
			{
				Utils.Log("TradeSessionSwitchMessage", string.Format("DataCache::ProcessTradeSessionSwitchMessage::Can't find instruments by session id: {0}", msg.SessionId), LogEntryType.Warning);
				return;
			}
			foreach (Instrument current in list)
			{
				current.TradeSessionStatusId = msg.TradeSessionStatusId;
				if (!string.IsNullOrEmpty(msg.ExchangeSessionName))
				{
					current.ExchangeSessionName = msg.ExchangeSessionName;
				}
			}
		}

		/// <summary>
		/// Only instruments under both the message's instrument id and its route get the new yield
		/// rate; an unknown id or route changes nothing.
		/// </summary>
		internal void ProcessYieldRateUpdate(ap.YieldRateMessage message)
		{
			ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsByInstrumentId.TryGetValue(message.InstrumentId.ToString(), out concurrentDictionary))
			{
				return;
			}
			ConcurrentDictionary<string, Instrument> concurrentDictionary2;
			if (!concurrentDictionary.TryGetValue(message.RouteId, out concurrentDictionary2))
			{
				return;
			}
			foreach (Instrument current in new System.Collections.Generic.List<Instrument>(concurrentDictionary2.Values))
			{
				current.YieldRate = message.YieldRate;
			}
		}

		/// <summary>
		/// Validates and filters the message, expands it into instruments per valid route, and
		/// applies each one. It returns the first instrument produced, or null if none was.
		/// </summary>
		internal Instrument CreateInstrument(InstrumentMessage mess)
		{
			if (mess == null || mess.Name == null || mess.RoutesSupported == null)
			{
				Utils.Log("Error creating instrument from empty instrument message", LogEntryType.Error);
				return null;
			}
			// Outside admin mode and while connected, the message is dropped when no account
			// allows its TypeId. All() over an empty account list is true, so with zero accounts
			// every message is dropped.
			if (!Utils.IsAdminMode && this.dataCache.IsConnected && this.dataCache.Accounts.GetAccounts().All((Account acc) => !hv.ExerciseChecker.IsTypeAllowed(mess.TypeId, acc)))
			{
				return null;
			}
			// Options, futures and CFD futures need date settings; without them no instrument is
			// made. For options, the fake option with this id is also removed from the registry.
			if ((mess.InstrDateSettingsList == null || mess.InstrDateSettingsList.Count <= 0) && (mess.InstrType == InstrumentTypeEnum.OPTIONS || mess.InstrType == InstrumentTypeEnum.FUTURES || mess.InstrType == InstrumentTypeEnum.CFD_FUTURES))
			{
				if (mess.InstrType == InstrumentTypeEnum.OPTIONS)
				{
					this.InstrumentLookup.RemoveFakeOption(mess.Id);
				}
				return null;
			}
			System.Collections.Generic.List<int> validRouteIDs = GetValidRouteIDs(mess.TradableRoutes, mess.RoutesSupported);
			Instrument result = null;
			for (int i = 0; i < validRouteIDs.Count; i++)
			{
				int routeId = validRouteIDs[i];
				// The loader can return several instruments for one route, and each is applied
				// separately.
				System.Collections.Generic.List<Instrument> list = InstrumentCache.InstrumentLoader.LoadInstruments(this.dataCache, mess, routeId, System.Threading.CancellationToken.None, hv.BuildMode.Default);
				for (int j = 0; j < list.Count; j++)
				{
					this.ApplyInstrumentMessage(list[j], mess, routeId);
					if (result == null)
					{
						result = list[j];
					}
				}
			}
			// Non-option messages that carry option information for their underlier get fake
			// options added (this happens only in non-fixed mode).
			if (mess.InstrType != InstrumentTypeEnum.OPTIONS && mess.UnderlierOptionInfo.Count > 0)
			{
				this.AddFakeOptions(mess);
			}
			return result;
		}

		/// <summary>
		/// If RegisterInstrument claims the (tradable id, route) pair, the instrument is treated as
		/// new: its trading mode is checked, add subscribers are notified, and its hide-route mode
		/// is updated. Otherwise the instance already indexed is updated from the message and
		/// update subscribers are notified.
		/// </summary>
		internal void ApplyInstrumentMessage(Instrument inst, InstrumentMessage mess, int routeID)
		{
			if (this.RegisterInstrument(inst, mess, routeID))
			{
				if (inst == null)
				{
					return;
				}
				this.UpdateTradingMode(inst);
				hv.AddInstrumentHandler handler = this.addInstrumentHandler;
				if (handler != null)
				{
					handler(this.dataCache, new Instrument[]
					{
						inst
					});
				}
				inst.UpdateHideRouteMode();
			}
			else
			{
				if (mess == null)
				{
					return;
				}
				Instrument existing = this.GetInstrumentByTradableIdRouteId(inst.TradableId, routeID);
				// The halt warning needs a connection, the warning setting enabled, and a message
				// in TradingHalt while the freshly loaded instrument is not.
				if (this.dataCache.IsConnected && Utils.ShowTradingHaltWarnings && mess.TradingMode == com.TalnoNor.Trading.cache.TradingMode.TradingHalt && inst.TradingMode != com.TalnoNor.Trading.cache.TradingMode.TradingHalt)
				{
					this.ShowTradingHaltWarning(existing.DisplayName);
				}
				existing.UpdateByMessage(mess);
				this.UpdateTradingMode(existing);
				this.OnUpdateInstrument(existing);
			}
			// Fills route details from the route cache. QuoteRouteId falls back to the route's own
			// id; for example, route 12 with no quote route gets QuoteRouteId 12.
			if (inst.RouteName == null)
			{
				Route route = this.dataCache.Routes.FindRouteById(inst.RouteId);
				if (route != null)
				{
					inst.RouteName = route.Name;
					int? num = route.QuoteRouteId;
					inst.QuoteRouteId = ((num != null) ? num.GetValueOrDefault() : route.RouteId);
				}
			}
		}

		/// <summary>
		/// Unions trade and info routes, then drops any info route that a tradable route in the set
		/// quotes from. Example: trade [10], info [20], with route 10 tradable and quoting from
		/// route 20, and route 20 an info route → [10]. Removal works on a copy so the set being
		/// iterated is not changed.
		/// </summary>
		public System.Collections.Generic.List<int> GetValidRouteIDs(IEnumerable<int> tradeRouteIDs, IEnumerable<int> infoRouteIDs)
		{
			HashSet<int> hashSet = new HashSet<int>(tradeRouteIDs.Concat(infoRouteIDs));
			HashSet<int> hashSet2 = new HashSet<int>(hashSet);
			foreach (int current in hashSet)
			{
				Route route = this.dataCache.Routes.FindRouteById(current);
				if (route != null && route.IsTradable && route.QuoteRouteId != null && route.RouteId != route.QuoteRouteId.Value)
				{
					Route route2 = this.dataCache.Routes.FindRouteById(route.QuoteRouteId.Value);
					if (route2 != null && route2.IsInfo)
					{
						hashSet2.Remove(route2.RouteId);
					}
				}
			}
			return hashSet2.ToList<int>();
		}

		/// <summary>
		/// Does nothing unless NonFixedList is set. The underlier is the first instrument
		/// dataCache.Instruments returns for the message id; if there is none, no fake options are
		/// added.
		/// </summary>
		private void AddFakeOptions(InstrumentMessage mess)
		{
			if (!this.NonFixedList)
			{
				return;
			}
			Instrument underlier = this.dataCache.Instruments.GetInstrumentsByInstrumentId(mess.Id).FirstOrDefault<Instrument>();
			if (underlier != null)
			{
				for (int i = 0; i < mess.UnderlierOptionInfo.Count; i++)
				{
					this.InstrumentLookup.AddFakeOption(mess, mess.UnderlierOptionInfo[i], underlier);
				}
			}
		}

		/// <summary>
		/// Localizes the header and body with the instrument name and logs them as an alert tied to
		/// QuoteField.TradingMode.
		/// </summary>
		private void ShowTradingHaltWarning(string instr)
		{
			string text = bq.Localizer.Translate("InstrumentHalt.WarningMessage.Warning.header", new string[]
			{
				instr
			}, null);
			string text2 = bq.Localizer.Translate("InstrumentHalt.WarningMessage.Warning.message", new string[]
			{
				instr
			}, null);
			Utils.Log(text, text2, LogEntryType.Alert, QuoteField.TradingMode, false);
		}

		/// <summary>
		/// Returns true when the instrument is new and false when its (tradable id, route) pair is
		/// already held. In the false case the caller updates the existing instrument. A tradable
		/// id of "-1" is logged and reported as true without being indexed.
		/// </summary>
		private bool RegisterInstrument(Instrument inst, InstrumentMessage mess, int routeId)
		{
			string tradableId = inst.TradableId;
			if (tradableId == "-1")
			{
				Utils.Log("Invalid tradableID::Instrument name " + ((inst != null) ? inst.DisplayName : null) + "::Instrument message name " + ((mess != null) ? mess.Name : null) + "::Instrument ID " + ((mess != null) ? mess.Id : null), new object[0]);
				return true;
			}
			// The primary index acts as the gate, so the secondary indexes only receive
			// instruments whose pair was newly claimed here.
			if (!this.AddByTradableId(inst, tradableId, routeId))
			{
				return false;
			}
			this.AddByInstrumentId(inst, mess, routeId, tradableId);
			this.AddByRoute(inst, routeId, tradableId);
			this.AddBySession(inst, mess, routeId, tradableId);
			this.AddByDataSource(inst, mess, routeId, tradableId);
			this.AddExchange(mess.TradingExchange);
			// Marks the sorted snapshot stale so the next GetInstrumentListByType rebuilds it with
			// this instrument included.
			this.sortedListValid = false;
			return true;
		}

		/// <summary>
		/// Creates the route map for the tradable id if needed. The first instrument stored for a
		/// pair wins, and a later one returns false.
		/// </summary>
		private bool AddByTradableId(Instrument inst, string tradableId, int routeId)
		{
			ConcurrentDictionary<int, Instrument> concurrentDictionary;
			if (!this.instrumentsByTradableId.TryGetValue(tradableId, out concurrentDictionary))
			{
				this.instrumentsByTradableId[tradableId] = (concurrentDictionary = new ConcurrentDictionary<int, Instrument>());
			}
			Instrument existing;
			if (!concurrentDictionary.TryGetValue(routeId, out existing))
			{
				concurrentDictionary[routeId] = inst;
				return true;
			}
			return false;
		}

		private void AddByInstrumentId(Instrument inst, InstrumentMessage mess, int routeId, string tradableId)
		{
			ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsByInstrumentId.TryGetValue(mess.Id, out concurrentDictionary))
			{
				this.instrumentsByInstrumentId[mess.Id] = (concurrentDictionary = new ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>());
			}
			ConcurrentDictionary<string, Instrument> concurrentDictionary2;
			if (!concurrentDictionary.TryGetValue(routeId, out concurrentDictionary2))
			{
				concurrentDictionary[routeId] = (concurrentDictionary2 = new ConcurrentDictionary<string, Instrument>());
			}
			if (!concurrentDictionary2.ContainsKey(tradableId))
			{
				concurrentDictionary2[tradableId] = inst;
			}
		}

		private void AddByRoute(Instrument inst, int routeId, string tradableId)
		{
			ConcurrentDictionary<string, Instrument> concurrentDictionary;
			if (!this.instrumentsByRoute.TryGetValue(routeId, out concurrentDictionary))
			{
				this.instrumentsByRoute[routeId] = (concurrentDictionary = new ConcurrentDictionary<string, Instrument>());
			}
			if (!concurrentDictionary.ContainsKey(tradableId))
			{
				concurrentDictionary[tradableId] = inst;
			}
		}

		private void AddBySession(Instrument inst, InstrumentMessage mess, int routeId, string tradableId)
		{
			ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsBySession.TryGetValue(mess.TradingSessionsId, out concurrentDictionary))
			{
				this.instrumentsBySession[mess.TradingSessionsId] = (concurrentDictionary = new ConcurrentDictionary<int, ConcurrentDictionary<string, Instrument>>());
			}
			ConcurrentDictionary<string, Instrument> concurrentDictionary2;
			if (!concurrentDictionary.TryGetValue(routeId, out concurrentDictionary2))
			{
				concurrentDictionary[routeId] = (concurrentDictionary2 = new ConcurrentDictionary<string, Instrument>());
			}
			if (!concurrentDictionary2.ContainsKey(tradableId))
			{
				concurrentDictionary2[tradableId] = inst;
			}
		}

		/// <summary>
		/// Skipped when the message has no data source. A source route of -1 becomes the instrument
		/// route's quote route (or the route itself), and a source tradable id of "-1" becomes the
		/// instrument's own tradable id. Example: route 12 quoting from 20, tradable "55", both
		/// source values -1 → key [20]["55"]["55"].
		/// </summary>
		private void AddByDataSource(Instrument inst, InstrumentMessage mess, int routeId, string tradableId)
		{
			if (string.IsNullOrEmpty(mess.DataSourceTradableId) || mess.DataSourceRouteId == null)
			{
				return;
			}
			int num = mess.DataSourceRouteId.Value;
			string text = mess.DataSourceTradableId;
			if (num == -1)
			{
				Route route = this.dataCache.Routes.FindRouteById(routeId);
				if (route != null)
				{
					int? quoteRouteId = route.QuoteRouteId;
					num = ((quoteRouteId != null) ? quoteRouteId.GetValueOrDefault() : route.RouteId);
				}
			}
			if (text == "-1")
			{
				text = tradableId;
			}
			ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>> concurrentDictionary;
			if (!this.instrumentsByDataSource.TryGetValue(num, out concurrentDictionary))
			{
				this.instrumentsByDataSource[num] = (concurrentDictionary = new ConcurrentDictionary<string, ConcurrentDictionary<string, Instrument>>());
			}
			ConcurrentDictionary<string, Instrument> concurrentDictionary2;
			if (!concurrentDictionary.TryGetValue(text, out concurrentDictionary2))
			{
				concurrentDictionary[text] = (concurrentDictionary2 = new ConcurrentDictionary<string, Instrument>());
			}
			if (!concurrentDictionary2.ContainsKey(tradableId))
			{
				concurrentDictionary2[tradableId] = inst;
			}
		}

		/// <summary>
		/// Marks the instrument FullyClosed when its route is -100, or when the route cache lacks
		/// the route and the instrument's TradableRoutes do not list it. Example: route 8 missing
		/// from the cache but listed in TradableRoutes → the mode is left as is.
		/// </summary>
		private void UpdateTradingMode(Instrument inst)
		{
			int routeId = inst.RouteId;
			if (routeId == -100 || !((RouteCaches.RouteCache)this.dataCache.Routes).HasRouteId(routeId) && !inst.TradableRoutes.Contains(routeId))
			{
				inst.TradingMode = TradingMode.FullyClosed;
			}
		}

		/// <summary>
		/// Each non-null message is handed to dataCache.newMessage with this instance as sender;
		/// null entries are skipped.
		/// </summary>
		internal void ProcessInstrumentMessages(System.Collections.Generic.List<InstrumentMessage> listIm)
		{
			foreach (InstrumentMessage current in listIm)
			{
				if (current != null)
				{
					this.dataCache.newMessage(this, current);
				}
			}
		}

		/// <summary>
		/// Each session instrument must be a CachedInstrument, otherwise the cast throws. Update
		/// subscribers are notified after the session is set.
		/// </summary>
		public void UpdateSessionInstruments(Session sessContainer)
		{
			foreach (Instrument current in this.GetInstrumentsBySession(sessContainer.Id))
			{
				((CachedInstrument)current).SetSession(sessContainer);
				this.OnUpdateInstrument(current);
			}
		}

		/// <summary>
		/// Refreshes route name and quote route on the route's instruments. Day-bar update mode is
		/// copied to instruments and data-source instruments only when the route is an info route.
		/// </summary>
		internal void UpdateRouteInstruments(Route route)
		{
			System.Collections.Generic.List<Instrument> list = this.GetInstrumentsByRoute(route.RouteId);
			for (int i = 0; i < list.Count; i++)
			{
				Instrument instrument = list[i];
				if (instrument != null)
				{
					instrument.RouteName = route.Name;
					int? num = route.QuoteRouteId;
					instrument.QuoteRouteId = ((num != null) ? num.GetValueOrDefault() : route.RouteId);
					if (route.IsInfo)
					{
						instrument.InstrumentDayBarMessageUpdateMode = route.InstrumentDayBarMessageUpdateMode;
					}
				}
			}
			System.Collections.Generic.List<Instrument> list2 = this.GetSourceInstrumentsByRoute(route.RouteId);
			for (int j = 0; j < list2.Count; j++)
			{
				Instrument sourceInstrument = list2[j];
				if (sourceInstrument != null && route.IsInfo)
				{
					sourceInstrument.DataSourceCalculator.SetDayBarUpdateMode(route.InstrumentDayBarMessageUpdateMode);
				}
			}
		}

		/// <summary>
		/// Same refresh as UpdateRouteInstruments, but the day-bar update mode is applied whether
		/// or not the route is an info route.
		/// </summary>
		internal void UpdateRouteDayBars(Route route)
		{
			System.Collections.Generic.List<Instrument> list = this.GetInstrumentsByRoute(route.RouteId);
			for (int i = 0; i < list.Count; i++)
			{
				Instrument instrument = list[i];
				if (instrument != null)
				{
					instrument.RouteName = route.Name;
					int? num = route.QuoteRouteId;
					instrument.QuoteRouteId = ((num != null) ? num.GetValueOrDefault() : route.RouteId);
					instrument.InstrumentDayBarMessageUpdateMode = route.InstrumentDayBarMessageUpdateMode;
				}
			}
			System.Collections.Generic.List<Instrument> list2 = this.GetSourceInstrumentsByRoute(route.RouteId);
			for (int j = 0; j < list2.Count; j++)
			{
				Instrument sourceInstrument = list2[j];
				if (sourceInstrument != null)
				{
					sourceInstrument.DataSourceCalculator.SetDayBarUpdateMode(route.InstrumentDayBarMessageUpdateMode);
				}
			}
		}

		/// <summary>
		/// Null or empty names are ignored, and duplicates are skipped by a linear Contains over
		/// the bag.
		/// </summary>
		public void AddExchange(string exchange)
		{
			if (!string.IsNullOrEmpty(exchange) && !this.exchanges.Contains(exchange))
			{
				this.exchanges.Add(exchange);
			}
		}

		/// <summary>
		/// Applies the price limits to the instrument on every route of the tradable id. When the
		/// first of them has a continuous contract, the instruments under the continuous tradable
		/// id get the same update.
		/// </summary>
		internal void UpdateInstrumentLimits(ap.PriceUpdate message)
		{
			List<Instrument> list = this.GetInstrumentsByTradableId(message.TradableId);
			list.ForEach(x => x.Limits.Update(message));
			Instrument instrument = list.FirstOrDefault<Instrument>();
			if (instrument == null)
			{
				return;
			}
			if (!instrument.HaveContiniousContract)
			{
				return;
			}
			string continiousTradableId = instrument.InstrumentDescription.GetContiniousTradableId();
			this.GetInstrumentsByTradableId(continiousTradableId).ForEach(y => y.Limits.Update(message));
		}

		/// <summary>
		/// Forwards the registry's added-instrument event with dataCache as sender. The handler is
		/// copied first so an unsubscribe between the null check and the call cannot leave it null.
		/// </summary>
		private void OnInstrumentAdded(Instrument instr)
		{
			System.Action<hv.DataCache2, Instrument> action = this.addOptionInstrumentHandler;
			if (action != null)
			{
				action(this.dataCache, instr);
			}
		}

		/// <summary>
		/// Forwards the registry's removed-instrument event in the same way, also copying the
		/// handler before the null check.
		/// </summary>
		private void OnInstrumentRemoved(Instrument instr)
		{
			System.Action<hv.DataCache2, Instrument> action = this.removeOptionInstrumentHandler;
			if (action != null)
			{
				action(this.dataCache, instr);
			}
		}
	}
}
