/*
 * Presents one instrument lookup surface over a MultiDataCache: most queries go to the current
 * data cache (DCache), while portfolio and instrument-history descriptions, and route id -10, are
 * answered by a PortfolioInstrumentManager built in the constructor. It also relays instrument
 * events from each data cache passed to SubscribeToDataCache. Added-instrument batches from
 * inactive, tester-route or non-fixed-list caches go through an async buffered processor; batches
 * from the other caches wait in a pending list until FlushPendingInstruments runs. Both paths end
 * in ProcessInstruments, which raises OnAddInstrument. Dispose detaches and disposes the buffered
 * processor.
 */
using cr;
using Trading.Orders;
using gi;
using hr;
using hv;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Routes;

namespace App.Trading.MultiInstruments;

public class MultiInstrumentService : IInstrumentRepository, bq.IInstrumentProvider, IDisposable
{
    /// <summary>
    /// Supplies the current cache (DCache), the cache list, function flags and the exchange list.
    /// </summary>
    private readonly MultiDataCache multiDataCache;
    /// <summary>
    /// Holds the portfolio instruments that the description and route -10 lookups return; it is
    /// built with this service as a collaborator.
    /// </summary>
    private PortfolioInstrumentManager portfolioInstruments;
    /// <summary>
    /// Receives batches from caches that HandleAddInstrument routes for buffering and hands them
    /// back through its Process event to ProcessInstruments.
    /// </summary>
    private readonly AsyncBufferedProcessor<TradingInstrument[]> bufferedProcessor;
    /// <summary>
    /// Set by Dispose(bool) so a second dispose call does nothing.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// Unlike the null-checked members, this dereferences DataCache directly, so a current data
    /// cache must exist when it is called.
    /// </summary>
    public TradingInstrument GetOptionInstrument(InstrumentDescription instrumentDescription) =>
      DataCache.Instruments.GetOptionInstrument(instrumentDescription);

    public Task<TradingInstrument> GetOptionInstrumentAsync(
      InstrumentDescription instrumentDescription)
    {
        return DataCache.Instruments.GetOptionInstrumentAsync(instrumentDescription);
    }

    public List<TradingInstrument> GetStrikes(
      string optionInstrumentId,
      int optionRouteId,
      string contractTradableId = null)
    {
        return ((bq.IInstrumentProvider)DataCache.Instruments).GetStrikes(optionInstrumentId, optionRouteId,
            contractTradableId);
    }

    public List<int> GetValidRouteIDs(IEnumerable<int> tradeRouteIDs,
        IEnumerable<int> infoRouteIDs)
    {
        return DataCache.Instruments.GetValidRouteIDs(tradeRouteIDs, infoRouteIDs);
    }

    /// <summary>
    /// Exposes the same portfolio manager that FindPortfolioInstrument queries.
    /// </summary>
    public IInstrumentListManager MultiInstruments => portfolioInstruments;

    private List<DataCache2> DataCaches => multiDataCache.DataCaches;

    /// <summary>
    /// The current data cache; it can be null, which is why many members below guard with a null
    /// check or ?. before forwarding.
    /// </summary>
    private DataCache2 DataCache => multiDataCache.DCache;

    /// <summary>
    /// Collects batches from active caches that are neither the tester route nor a non-fixed list;
    /// they are only raised when FlushPendingInstruments empties the list.
    /// </summary>
    private List<TradingInstrument> pendingInstruments = new List<TradingInstrument>();

    public MultiInstrumentService(MultiDataCache multiDataCache)
    {
        this.multiDataCache = multiDataCache;
        portfolioInstruments = new PortfolioInstrumentManager(this.multiDataCache, this);
        // ProcessInstruments is attached right after creation, so batches pushed later reach the
        // OnAddInstrument subscribers.
        bufferedProcessor = new AsyncBufferedProcessor<TradingInstrument[]>("FullLogsBufferedProcessor", true);
        bufferedProcessor.Process += ProcessInstruments;
    }

    /// <summary>
    /// A null description gives a completed task with null. Portfolio and history names are
    /// resolved synchronously and wrapped in a completed task. Everything else is forwarded to the
    /// current cache.
    /// </summary>
    public Task<TradingInstrument> GetByDescriptionAsync(
      InstrumentDescription instrumentDescription)
    {
        if (instrumentDescription == (InstrumentDescription)null)
            return Task.FromResult<TradingInstrument>((TradingInstrument)null);
        if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO ||
            instrumentDescription.InstrumentType == InstrumentTypeEnum.INS_HISTORY)
        {
            return Task.FromResult<TradingInstrument>(
                FindPortfolioInstrument(instrumentDescription.InstrumentName));
        }

        return DataCache.Instruments.GetByDescriptionAsync(instrumentDescription);
    }

    public TradingInstrument GetForLookupByDescription(
      InstrumentDescription instrumentDescription)
    {
        if (instrumentDescription == (InstrumentDescription)null)
            return (TradingInstrument)null;
        TradingInstrument byDescription = GetByDescription(instrumentDescription);
        // Falls back to the cache's lookup-specific search only when the plain search found
        // nothing; with no current cache both steps yield null.
        return byDescription ?? multiDataCache.DCache?.Instruments.GetForLookupByDescription(
                 instrumentDescription);
    }

    public Task<TradingInstrument> GetForLookupByDescriptionAsync(
      InstrumentDescription instrumentDescription)
    {
        if (instrumentDescription == (InstrumentDescription)null)
            return Task.FromResult<TradingInstrument>((TradingInstrument)null);
        // Uses the same split as GetByDescriptionAsync, except that non-portfolio descriptions use
        // the cache's lookup variant.
        return instrumentDescription.InstrumentType ==
            InstrumentTypeEnum.PORTFOLIO ||
            instrumentDescription.InstrumentType == InstrumentTypeEnum
            .INS_HISTORY
            ? Task.FromResult<TradingInstrument>(
                FindPortfolioInstrument(instrumentDescription.InstrumentName))
            : DataCache.Instruments.GetForLookupByDescriptionAsync(
                instrumentDescription);
    }

    public TradingInstrument GetByDescription(InstrumentDescription instrumentDescription)
    {
        if (instrumentDescription == (InstrumentDescription)null)
            return (TradingInstrument)null;
        if (instrumentDescription.InstrumentType == InstrumentTypeEnum.PORTFOLIO ||
            instrumentDescription.InstrumentType == InstrumentTypeEnum
            .INS_HISTORY)
            return FindPortfolioInstrument(instrumentDescription.InstrumentName);
        // Returns null rather than throwing when there is no current cache.
        return multiDataCache.DCache?.Instruments.GetByDescription(instrumentDescription);
    }

    public TradingInstrument GetByDescriptionOrDefault(
      InstrumentDescription desc)
    {
        // Three-step fallback: the requested description, then the default description, then the
        // first instrument from getSortedInstruments(ALL) whose OptionType is not Fake. For
        // example, if neither description resolves, the first non-fake entry of that list is
        // returned, and List.Find gives null when every entry is fake or the list is empty.
        return GetByDescription(desc) ??
               GetByDescription(InstrumentDescription
                 .DefaultInstrumentDescription) ?? getSortedInstruments(
            InstrumentTypeFlags.ALL).Find((Predicate<TradingInstrument>)(ins =>
          !(ins.OptionType ==
            OptionTypeEnum.Fake)));
    }

    public TradingInstrument GetInstrumentByTradableIdRouteId(
      string tradableId,
      int routeId)
    {
        // Route id -10 sends the lookup to the portfolio manager, with tradableId used as the
        // portfolio name.
        if (routeId == -10)
            return FindPortfolioInstrument(tradableId);
        return DataCache?.Instruments.GetInstrumentByTradableIdRouteId(tradableId,
            routeId);
    }

    public List<TradingInstrument> GetSourcesInstrumentsByTradableIdRouteId(
      string tradableID,
      int routeID)
    {
        // Any negative route id, -10 included, gives an empty list without consulting the cache.
        if (routeID < 0)
            return new List<TradingInstrument>();
        return DataCache?.Instruments.GetSourcesInstrumentsByTradableIdRouteId(
            tradableID, routeID);
    }

    private TradingInstrument FindPortfolioInstrument(string name)
    {
        // Returns whatever the manager finds, null included.
        TradingInstrument a = portfolioInstruments.FindInstrument2(name);
        return a ?? null;
    }

    public InstrumentDescription GetCorrectInstrumentNameForContiniouseContract(
      TradingInstrument underlier)
    {
        // With no current cache, the underlier's own description is returned unchanged, or null
        // when the underlier is null.
        if (multiDataCache.DCache != null)
            return multiDataCache.DCache.Instruments
              .GetCorrectInstrumentNameForContiniouseContract(underlier);
        return underlier != (TradingInstrument)null
            ? underlier?.InstrumentDescription
            : null;
    }

    public List<TradingInstrument> GetNonFixedInstrumentContracts(bq.LookupParams param)
    {
        // Returns null when there is no cache, while GetNonFixedInstrumentStrikes returns an empty
        // list in the same case, so callers must handle both shapes.
        if (multiDataCache.DCache != null)
            return multiDataCache.DCache.Instruments.GetNonFixedInstrumentContracts(param);
        return null;
    }

    public List<TradingInstrument> GetNonFixedInstrumentStrikes(
      long contractID,
      TradingInstrument baseOptInstrument,
      string filter)
    {
        if (multiDataCache.DCache != null)
            return multiDataCache.DCache.Instruments.GetNonFixedInstrumentStrikes(
                contractID, baseOptInstrument, filter);
        return new List<TradingInstrument>();
    }

    public List<TradingInstrument> GetNonFixedInstrumentExpDates(bq.LookupParams param)
    {
        if (multiDataCache.DCache != null)
            return multiDataCache.DCache.Instruments.GetNonFixedInstrumentExpDates(param);
        return null;
    }

    public List<TradingInstrument> GetNonFixedInstrumentList(
      WaitCallback callback,
      CancellationToken cancellationToken,
      string filterName = "",
      List<string> exchanges = null,
      List<InstrumentTypeEnum> instrumentTypes = null,
      bool generateStrikes = true,
      bool OptionMasterLookupMode = false,
      byte? delivery = null,
      bool isSymbolLookup = false)
    {
        // The current cache is read once into a local so the null check and the call use the same
        // instance.
        DataCache2 dataCache = multiDataCache.DCache;
        if (dataCache == null)
            return null;
        return ((bq.IInstrumentProvider)dataCache.Instruments).GetNonFixedInstrumentList(callback,
            cancellationToken, filterName, exchanges, instrumentTypes,
            generateStrikes, OptionMasterLookupMode, delivery, isSymbolLookup);
    }

    public List<TradingInstrument> GetNonFixedInstrumentListByAssetName(string assetName)
    {
        return multiDataCache.DCache?.Instruments.GetNonFixedInstrumentListByAssetName(
            assetName);
    }

    public TradingInstrument GetNonFixedInstrument(string instrumentName, bool useDisplayName = false)
    {
        DataCache2 dataCache = multiDataCache.DCache;
        if (dataCache == null)
            return null;
        return ((bq.IInstrumentProvider)dataCache.Instruments).GetNonFixedInstrument(instrumentName, useDisplayName);
    }

    public TradingInstrument GetNonFixedInstrumentByTradableIdRouteId(
      long tradableID,
      int routeID)
    {
        // The numeric id is first tried as a string through GetInstrumentByTradableIdRouteId, so
        // route -10 still reaches portfolio instruments. The non-fixed lookup runs only when that
        // returns null.
        return GetInstrumentByTradableIdRouteId(tradableID.ToString(), routeID) ??
               multiDataCache.DCache?.Instruments
                 .GetNonFixedInstrumentByTradableIdRouteId(tradableID, routeID);
    }

    public TradingInstrument GetBestMatchNonFixedInstrumentByTradableId(
      long tradableID,
      int routeID)
    {
        return multiDataCache.DCache?.Instruments.GetBestMatchNonFixedInstrumentByTradableId(
            tradableID, routeID);
    }

    public List<TradingInstrument> getSortedInstruments(InstrumentTypeFlags lookupInstrumentType)
    {
        List<TradingInstrument> sortedInstruments = new List<TradingInstrument>();
        // Portfolio instruments come first, but only when the PORTFOLIO flag is requested and the
        // portfolio function is enabled. The cache's sorted list is then appended without
        // re-sorting the combined result.
        if (lookupInstrumentType.HasFlag((Enum)InstrumentTypeFlags.PORTFOLIO) && multiDataCache.IsFunctionEnabled(
          "FUNCTION_INSTRUMENT_PORTFOLIO", (com.TalnoNor.Trading.cache.Account)null))
            sortedInstruments.AddRange(portfolioInstruments.Instruments
              .ToArray());
        sortedInstruments.AddRange(DataCache.Instruments.getSortedInstruments(
            lookupInstrumentType));
        return sortedInstruments;
    }

    public List<TradingInstrument> GetOptions(InstrumentCache.OptionFilter filter)
    {
        return DataCache.Instruments.GetOptions(filter);
    }

    public List<TradingInstrument> GenerateContractOptions(TradingInstrument option)
    {
        return DataCache.Instruments.GenerateContractOptions(option);
    }

    /// <summary>
    /// Dereferences DCache directly, so it needs a current cache.
    /// </summary>
    public bool NonFixedList => multiDataCache.DCache.Instruments.NonFixedList;

    public List<TradingInstrument> GetInstrumentListByType()
    {
        return DataCache.Instruments.GetInstrumentListByType();
    }

    public List<TradingInstrument> GetOptionInstruments(InstrumentCache.OptionFilter filter)
    {
        // Null-safe at both levels; it returns null if either the multi cache or its current cache
        // is missing.
        return multiDataCache?.DCache?.Instruments.GetOptionInstruments(filter);
    }

    /// <summary>
    /// Callers must invoke this for pending batches to be raised at all. The list is copied and
    /// cleared before processing, so it is left empty even if a handler throws; any exception is
    /// discarded.
    /// </summary>
    internal void FlushPendingInstruments()
    {
        if (pendingInstruments.Count > 0)
        {
            try
            {
                TradingInstrument[] arr = pendingInstruments.ToArray();
                pendingInstruments.Clear();
                ProcessInstruments(arr);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Empty batches are ignored. The sender passed to subscribers is the first instrument's
    /// DataCache, so a batch merged from several caches, as a flushed pending list can be, is
    /// reported under the first instrument's cache.
    /// </summary>
    private void ProcessInstruments(TradingInstrument[] arr)
    {
        if (arr.Length == 0)
            return;
        OnAddInstrument?.Invoke(arr[0].DataCache, arr);
    }

    private void HandleAddInstrument(DataCache2 sender, TradingInstrument[] instr)
    {
        // Routing: an inactive cache, the tester route or a non-fixed-list cache is buffered. For
        // example, an active cache on another route with a fixed list goes to pendingInstruments
        // and waits for a flush.
        if (!sender.IsActive || (sender.RouteName == RouteNames.TESTER.ToString() ||
            sender.Instruments.NonFixedList))
        {
            bufferedProcessor.Push(instr);
        }
        else
        {
            pendingInstruments.AddRange((IEnumerable<TradingInstrument>)instr);
        }
    }

    private void HandleAddOptionInstrument(DataCache2 sender, TradingInstrument instr)
    {
        // Option additions from inactive caches are dropped rather than buffered.
        if (!sender.IsActive)
            return;
        OnAddOptionInstrument?.Invoke(sender, instr);
    }

    private void HandleRemoveOptionInstrument(DataCache2 sender, TradingInstrument instr)
    {
        if (!sender.IsActive)
            return;
        OnRemoveOptionInstrument?.Invoke(sender, instr);
    }

    /// <summary>
    /// Each call adds all four handlers again, so subscribing the same cache twice makes its events
    /// arrive twice.
    /// </summary>
    public void SubscribeToDataCache(DataCache2 dataCache)
    {
        dataCache.Instruments.OnAddInstrument += HandleAddInstrument;
        dataCache.Instruments.OnAddOptionInstrument += HandleAddOptionInstrument;
        dataCache.Instruments.OnRemoveOptionInstrument += HandleRemoveOptionInstrument;
        dataCache.Instruments.OnUpdateInstrumentEvent += HandleUpdateInstrument;
    }

    public event AddInstrumentHandler OnAddInstrument;

    public event Action<DataCache2, TradingInstrument> OnAddOptionInstrument;

    public event Action<DataCache2, TradingInstrument> OnRemoveOptionInstrument;

    public TradingInstrument FindUnderlier(
      string instrumentID,
      int routeID,
      string underlierTradableID)
    {
        if (multiDataCache.DCache != null)
            return multiDataCache.DCache.Instruments.FindUnderlier(instrumentID, routeID,
                underlierTradableID);
        return null;
    }

    /// <summary>
    /// Asks the multi cache itself, not the current data cache.
    /// </summary>
    public List<string> GetAllExchanges() => multiDataCache.GetExchanges();

    /// <summary>
    /// Update events are relayed from every subscribed cache, with no IsActive check.
    /// </summary>
    private void HandleUpdateInstrument(DataCache2 sender, TradingInstrument instr)
    {
        OnUpdateInstrumentEvent?.Invoke(sender, instr);
    }

    public event UpdateInstrumentHandler OnUpdateInstrumentEvent;

    public List<TradingInstrument> GetInstrumentsByInstrumentId(string instrumentId)
    {
        return DataCache?.Instruments.GetInstrumentsByInstrumentId(instrumentId);
    }

    public List<TradingInstrument> GetInstrumentsByInstrumentIdRouteId(
      string instrumentId,
      int routeId)
    {
        return DataCache?.Instruments.GetInstrumentsByInstrumentIdRouteId(
            instrumentId, routeId);
    }

    public List<TradingInstrument> GetInstrumentsByTradableId(string tradableId)
    {
        return DataCache?.Instruments.GetInstrumentsByTradableId(tradableId);
    }

    public List<TradingInstrument> GetNonFixedInstrumentsByTradableID(
      string tradableID)
    {
        return DataCache?.Instruments.GetNonFixedInstrumentsByTradableID(
            tradableID);
    }

    public Dictionary<string, List<TradingInstrument>>
      GetNonFixedInstrumentsByTradableIDs(List<string> tradableIDs)
    {
        // Returns an empty dictionary when there is no cache, whereas several sibling lookups
        // return null in that case.
        if (DataCache == null)
            return new Dictionary<string, List<TradingInstrument>>();
        return DataCache.Instruments.GetNonFixedInstrumentsByTradableIDs(
            tradableIDs);
    }

    public async Task<Dictionary<string, List<TradingInstrument>>>
      GetNonFixedInstrumentsByTradableIDsAsync(
      List<string> tradableIDs,
      CancellationToken token)
    {
        if (DataCache == null)
            return new Dictionary<string, List<TradingInstrument>>();
        // DataCache is read again after the check, so it is the property value at this point that
        // is awaited.
        Dictionary<string, List<TradingInstrument>> result = await DataCache
          ?.Instruments.GetNonFixedInstrumentsByTradableIDsAsync(tradableIDs,
            token);
        return result;
    }

    public List<TradingInstrument> GetNonFixedInstrumentsByInstrumentId(
      string instrumentId)
    {
        // Returns an empty list rather than null when there is no cache.
        if (DataCache == null)
            return new List<TradingInstrument>();
        return DataCache.Instruments.GetNonFixedInstrumentsByInstrumentId(
            instrumentId);
    }

    public List<TradingInstrument> GetInstrumentsByDisplayName(string pattern)
    {
        return DataCache?.Instruments.GetInstrumentsByDisplayName(pattern);
    }

    public List<TradingInstrument> GetOptionsInstrumentsByUnderlierInstrument(
      TradingInstrument underlierInstrument)
    {
        return DataCache?.Instruments.GetOptionsInstrumentsByUnderlierInstrument(
            underlierInstrument);
    }

    /// <summary>
    /// Only a disposing call detaches and disposes the buffered processor. A call with disposing
    /// false just marks the instance disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
            return;
        if (disposing)
        {
            bufferedProcessor.Process -= ProcessInstruments;
            bufferedProcessor.Dispose();
        }

        disposed = true;
    }

    /// <summary>
    /// Runs the full disposal path once. SuppressFinalize tells the runtime that no finalizer run
    /// is needed.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
