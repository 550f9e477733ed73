/*
 * Keeps option instruments in a two-level concurrent map keyed by instrument id and then by route,
 * with route -1 holding a placeholder (Fake) entry that is built from an underlier before any
 * route has supplied the option. AddFakeOption stores such a placeholder only when the id has no
 * entry at all. The first UpsertUnderlierInstrument call for a route drops the placeholder and
 * registers a Real entry for that route, and later calls update that entry in place. Contract
 * options pair an option with an underlier found through the data cache by tradable id; they are
 * built on demand and never stored. InstrumentAdded and InstrumentRemoved are raised synchronously
 * on the calling thread.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Trading.Orders;
using LorbeVik.Cache.Instruments;

#endregion

namespace InstrumentCache {
  /// <summary>
  /// Three-state flag: the parameterless constructor leaves it null, and the other constructor
  /// stores the given bool.
  /// </summary>
  internal class OptionalFlag {
    internal bool? Flag;

    internal OptionalFlag() {
      Flag = null;
    }

    internal OptionalFlag(bool result) {
      Flag = result;
    }
  }

  public class InstrumentRegistry {
    private readonly hv.DataCache2 dataCache;
    /// <summary>
    /// The outer key is the instrument id string and the inner key is the route id. Route -1 is
    /// used only by AddFakeOption and RemoveFakeOption for placeholders, and Real entries use the
    /// route passed to UpsertUnderlierInstrument.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, Trading.Orders.GAIB>> instrumentsById = new ConcurrentDictionary<string, ConcurrentDictionary<int, GAIB>>();

    /// <summary>
    /// Only the data cache is kept; it is used for underlier lookups and to construct every
    /// CachedInstrument this registry creates.
    /// </summary>
    public InstrumentRegistry(hv.DataCache2 dataCache, App.Trading.MultiInstruments.InstrumentCache2 parent) {
      this.dataCache = dataCache;
    }

    public event Action<GAIB> InstrumentAdded;

    public event Action<GAIB> InstrumentRemoved;

    /// <summary>
    /// Registers or updates the entry for this exact route, taking name, aliases, description and
    /// country from the underlier rather than from the message.
    /// </summary>
    internal void UpsertUnderlierInstrument(com.TalnoNor.Trading.message.InstrumentMessage mess, int routeId, Trading.Orders.GAIB underlier) {
      // a RealClassInstrument is never updated on all routes.
      // Just on routes feeded of this option
      if (mess.TradableRoutes.Count == 1 && mess.RoutesSupported.Count == 1 && mess.TradableRoutes[0] != mess.RoutesSupported[0] && routeId == mess.RoutesSupported[0]) {
        return;
      }

      com.TalnoNor.Trading.message.InstrumentMessage underlierMsg = underlier.CreateInstrumentMessage();
      com.TalnoNor.Trading.message.InstrumentMessage contractMsg = mess.Clone() as com.TalnoNor.Trading.message.InstrumentMessage;
      contractMsg.Name = underlier.ShortName;
      contractMsg.LanguageAliases = underlierMsg.LanguageAliases;
      contractMsg.Descr = underlier.Description;
      contractMsg.CountryId = underlier.CountryId;

      // The lookup uses this exact route, so a placeholder stored at -1 never counts as existing
      // here.
      GAIB realLayer = GetInstrument(contractMsg.Id, routeId);
      // No instrument on this route yet: the fake one is dropped
      // and a real one is registered for this route.
      if (realLayer == null) {
        // Only the -1 entry is removed, so Real entries of the same id on other routes stay in
        // place.
        RemoveFakeOption(contractMsg.Id);
        RegisterInstrument(contractMsg, routeId, underlier, false);
        return;
      }

      // An existing entry is updated from the incoming mess, not from contractMsg, so the
      // underlier-derived fields are applied only when the entry is first registered.
      realLayer.UpdateByMessage(mess);
    }

    /// <summary>
    /// Adds a placeholder only when the id has no entry on any route. The id comes from the integer
    /// optionInfo.InstrumentId, and the group from InstrumentGroupId.
    /// </summary>
    internal void AddFakeOption(com.TalnoNor.Trading.message.InstrumentMessage mess, com.TalnoNor.Trading.cache.instruments.UnderlierOptionInfo optionInfo, Trading.Orders.GAIB underlier) {
      string instrumentId = optionInfo.InstrumentId.ToString();
      if (GetAnyInstrument(instrumentId) != null) {
        return;
      }

      com.TalnoNor.Trading.message.InstrumentMessage contractMsg = mess.Clone() as com.TalnoNor.Trading.message.InstrumentMessage;
      com.TalnoNor.Trading.message.InstrumentMessage underlierMsg = underlier.CreateInstrumentMessage();
      contractMsg.Id = optionInfo.InstrumentId.ToString();
      contractMsg.InstrType = InstrumentTypeEnum.OPTIONS;
      contractMsg.TypeId = optionInfo.InstrumentGroupId;
      contractMsg.Name = underlier.ShortName;
      contractMsg.LanguageAliases = underlierMsg.LanguageAliases;
      contractMsg.Descr = underlier.Description;
      contractMsg.CountryId = underlier.CountryId;
      // Route -1 with isFake true gives the entry the Fake type and hidden-route mode.
      RegisterInstrument(contractMsg, -1, underlier, true);
    }

    /// <summary>
    /// Removes only the route -1 placeholder. A null or empty id, an unknown id, or a missing
    /// placeholder returns without raising any event.
    /// </summary>
    internal void RemoveFakeOption(string instrumentId) {
      if (string.IsNullOrEmpty(instrumentId)) {
        return;
      }

      ConcurrentDictionary<int, GAIB> instruments;
      if (!instrumentsById.TryGetValue(instrumentId, out instruments)) {
        return;
      }

      GAIB option;
      if (!instruments.TryGetValue(-1, out option)) {
        return;
      }

      GAIB removedInstrument;
      instruments.TryRemove(-1, out removedInstrument);
      // Once the inner map is empty, the outer entry is dropped so that GetAnyInstrument returns
      // null for the id and AddFakeOption can register it again.
      if (instruments.Count == 0) {
        ConcurrentDictionary<int, GAIB> removedDico;
        instrumentsById.TryRemove(instrumentId, out removedDico);
      }

      // The event runs after the entry has left the maps but before Dispose, so handlers still see
      // a live object.
      InstrumentRemoved?.Invoke(option);
      if (option != null) {
        option.Dispose();
      }
    }

    /// <summary>
    /// Walks the date settings of the option's forward base instrument and looks up an underlier
    /// for each tradable id on the option's route. Settings with no underlier are skipped, so the
    /// result can be empty. Each item is a new, unregistered contract option.
    /// </summary>
    internal List<GAIB> BuildContractOptions(GAIB option) {
      List<GAIB> options = new List<GAIB>();

      GAIB parentInstrument = option.ForwardBaseInstrument;
      for (int i = 0; i < parentInstrument.InstrDateSettingsList.Count; i++) {
        string tradableId = parentInstrument.InstrDateSettingsList[i].TradableID;
        GAIB underlier = dataCache.Instruments.FindUnderlier(parentInstrument.InstrumentId.ToString(), option.RouteId, tradableId);
        if (underlier == null) {
          continue;
        }

        options.Add(CreateContractOption(option, underlier));
      }

      return options;
    }

    /// <summary>
    /// ToList takes a snapshot before disposing, and the maps are cleared afterwards. No
    /// InstrumentRemoved event is raised here.
    /// </summary>
    internal void DisposeAll() {
      instrumentsById
      .SelectMany(x => x.Value.Values)
      .ToList()
      .ForEach(x => {
        x.Dispose();
      });
      instrumentsById.Clear();
    }

    /// <summary>
    /// Starts from whichever entry GetAnyInstrument returns for the id, placeholder or Real. When
    /// the fake's underlier is a future, the result is a contract option built for that future's
    /// tradable id.
    /// </summary>
    internal GAIB ResolveFakeInstrument(GAIB fakeInstrument) {
      GAIB realOption = GetAnyInstrument(fakeInstrument.InstrumentId.ToString());

      if (!fakeInstrument.ForwardBaseInstrument.isFutureSymbol()) {
        return realOption;
      }

      string underlierId = fakeInstrument.ForwardBaseInstrument.InstrumentId.ToString();
      string underlierTradableId = fakeInstrument.ForwardBaseInstrument.TradableId.ToString();
      GAIB underlier = dataCache.Instruments.FindUnderlier(underlierId, realOption.RouteId, underlierTradableId);
      return CreateContractOption(realOption, underlier);
    }

    /// <summary>
    /// Accepts only a Real entry on the instrument's own route. A missing entry, a Fake entry, or a
    /// future underlier that cannot be found gives null.
    /// </summary>
    internal GAIB GetNonFakeInstrument(GAIB instrument) {
      string optionId = instrument.InstrumentId.ToString();
      int optionRouteId = instrument.RouteId;

      GAIB realOption = GetInstrument(optionId, optionRouteId);
      if (realOption == null || realOption.OptionType == OptionTypeEnum.Fake) {
        return null;
      }

      if (!instrument.ForwardBaseInstrument.isFutureSymbol()) {
        return realOption;
      }

      string underlierId = instrument.ForwardBaseInstrument.InstrumentId.ToString();
      string underlierTradableId = instrument.ForwardBaseInstrument.TradableId.ToString();
      GAIB underlier = dataCache.Instruments.FindUnderlier(underlierId, realOption.RouteId, underlierTradableId);
      if (underlier == null) {
        return null;
      }

      return CreateContractOption(realOption, underlier);
    }

    /// <summary>
    /// Uses the exact route. With a tradable id, the underlier is looked up on the forward base
    /// instrument's own route, not on optionRoute.
    /// </summary>
    internal GAIB GetOptionForContract(string optionId, int optionRoute, string contractTradableId) {
      GAIB realOption = GetInstrument(optionId, optionRoute);
      if (realOption != null) {
        if (!string.IsNullOrEmpty(contractTradableId)) {
          return CreateContractOption(
            realOption, dataCache.Instruments.FindUnderlier(realOption.ForwardBaseInstrument.InstrumentId, realOption.ForwardBaseInstrument.RouteId, contractTradableId));
        }

        return realOption;
      }

      return null;
    }

    /// <summary>
    /// Flattens every route of every id. Default keeps all entries, Calls keeps Real ones and
    /// FakeOnly keeps Fake ones; any other filter value leaves isFound false and yields an empty
    /// list.
    /// </summary>
    internal List<GAIB> FindInstruments(OptionFilter filter) {
      List<GAIB> options = new List<GAIB>();
      List<GAIB> allInstruments = instrumentsById.Values.SelectMany(x => x.Values).ToList();
      for (int i = 0; i < allInstruments.Count; i++) {
        GAIB instrument = allInstruments[i];
        bool isFound = false;
        switch (filter) {
          case OptionFilter.Default:
            isFound = true;
            break;
          case OptionFilter.Calls:
            isFound = (instrument.OptionType == OptionTypeEnum.Real);
            break;
          case OptionFilter.FakeOnly:
            isFound = (instrument.OptionType == OptionTypeEnum.Fake);
            break;
        }

        if (isFound) {
          options.Add(instrument);
        }
      }

      return options;
    }

    /// <summary>
    /// Returns the first value in the inner map's enumeration order, which ConcurrentDictionary
    /// does not define. With several routes, which entry comes back is therefore unspecified.
    /// </summary>
    internal GAIB GetAnyInstrument(string instrumentId) {
      if (string.IsNullOrEmpty(instrumentId)) {
        return null;
      }

      ConcurrentDictionary<int, GAIB> instruments;
      return !instrumentsById.TryGetValue(instrumentId, out instruments) ? null : instruments.Values.FirstOrDefault();
    }

    /// <summary>
    /// Builds every contract option from an arbitrary entry of the id and returns the first whose
    /// underlier tradable id matches, or null.
    /// </summary>
    internal GAIB FindContractOption(string instrumentId, string underlierTradableId) {
      GAIB option = GetAnyInstrument(instrumentId);
      if (option == null) {
        return null;
      }

      return BuildContractOptions(option).Find(x => (x.ForwardBaseInstrument.TradableId == underlierTradableId));
    }

    /// <summary>
    /// Starts from the underlier's message and overrides the type, id and group with the option's
    /// values. It keeps exactly one date setting, the first whose TradableID or UnderlierTradableId
    /// equals the underlier's tradable id. First throws InvalidOperationException when none match,
    /// and contractUnderlier is dereferenced at once.
    /// </summary>
    private GAIB CreateContractOption(GAIB option, GAIB contractUnderlier) {
      com.TalnoNor.Trading.message.InstrumentMessage contractMsg = contractUnderlier.CreateInstrumentMessage();

      contractMsg.InstrType = InstrumentTypeEnum.OPTIONS;
      contractMsg.Id = option.InstrumentId;
      contractMsg.TypeId = option.GroupId;
      contractMsg.InstrDateSettingsList = new List<com.TalnoNor.Trading.cache.InstrDateSettings> {
        option.InstrDateSettingsList.First(instrDateSettings =>
          (instrDateSettings.TradableID == contractUnderlier.TradableId || instrDateSettings.UnderlierTradableId == contractUnderlier.TradableId))
      };

      // The result is not added to instrumentsById, so it raises no event and DisposeAll does not
      // dispose it.
      CachedInstrument optionClass = new CachedInstrument(dataCache.axlj, dataCache, contractMsg, "-1", option.RouteId);
      optionClass.InstrumentDescription.SetUnderlierContractTradableId(contractUnderlier.TradableId.ToString());
      optionClass.ForwardBaseInstrument = contractUnderlier;
      optionClass.OptionType = option.OptionType;
      return optionClass;
    }

    /// <summary>
    /// Used for both Fake and Real entries despite the local's name. The indexer assignment
    /// replaces any entry already stored for the same id and route.
    /// </summary>
    private void RegisterInstrument(com.TalnoNor.Trading.message.InstrumentMessage message, int route, GAIB underlier, bool isFake) {
      string id = message.Id;
      CachedInstrument fakeInstrument = new CachedInstrument(dataCache.axlj, dataCache, message, "-1", route);
      fakeInstrument.ForwardBaseInstrument = underlier;
      fakeInstrument.OptionType = isFake ? OptionTypeEnum.Fake : OptionTypeEnum.Real;
      if (isFake) {
        fakeInstrument.SetHideRouteMode(true);
      }

      // A concurrent add for the same id shares the map already stored for it.
      ConcurrentDictionary<int, GAIB> instruments = instrumentsById.GetOrAdd(id, _ => new ConcurrentDictionary<int, GAIB>());

      instruments[route] = fakeInstrument;
      // Raised after storing, so handlers can already find the instrument through the lookups.
      InstrumentAdded?.Invoke(fakeInstrument);
    }

    /// <summary>
    /// Exact id and route lookup; returns null for an empty id, an unknown id or an unknown route.
    /// </summary>
    private GAIB GetInstrument(string instrumentId, int route) {
      if (string.IsNullOrEmpty(instrumentId)) {
        return null;
      }

      ConcurrentDictionary<int, GAIB> instruments;
      if (!instrumentsById.TryGetValue(instrumentId, out instruments)) {
        return null;
      }

      if (instruments.TryGetValue(route, out GAIB instrument)) {
        return instrument;
      }

      return null;
    }
  }
}
