using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Charting;
using LorbeVik.Cache.Instruments;
using SymbolOptions;
using Trading.Orders;
using InstrumentStore = App.DataSource.InstrumentCache;

namespace AccountLookup
{
    /// <summary>
    /// The model of a symbol lookup (AdvancedSymbolLookup and its drop-down list): the instruments the session's
    /// instrument cache offers, the result of the last search, and the instrument (or instruments, or "All") the
    /// user selected. The lookup redraws on SelectionChanged and StateChanged (a search running or done).
    /// </summary>
    public class InstrumentDataProvider : IDisposable
    {
        private IInstrument selectedInstrument;
        private List<IInstrument> selectedInstruments = new List<IInstrument>();
        private List<IInstrument> lookupInstruments = new List<IInstrument>();
        private bool isAllSelected;
        private bool isBusy;
        private CancellationTokenSource searchCancellation;

        /// <summary>
        /// The symbol dialog's model for the instruments of the given kinds, leaving out those <paramref name="skip"/>
        /// accepts (null: none left out).
        /// </summary>
        public static InstrumentDataProvider Create(SymbolOptions2 types, Predicate<IInstrument> skip)
        {
            InstrumentDataProvider provider = new InstrumentDataProvider { InstrumentTypeMask = types };
            if (skip != null)
            {
                provider.ExcludeFilter = instrument => skip(instrument);
            }
            return provider;
        }

        /// <summary>A provider whose selection is the given instruments (a symbol dialog opened with them picked).</summary>
        public static InstrumentDataProvider ForSelection(List<IInstrument> instruments)
        {
            return new InstrumentDataProvider { SelectedInstruments = instruments != null ? new List<IInstrument>(instruments) : null };
        }

        public event Action SelectionChanged;

        public event Action StateChanged;

        /// <summary>The instrument cache of the session the lookup searches (read when asked, so a reconnect is followed).</summary>
        public InstrumentStore DataStore
        {
            get { return UserSession.Current?.GetInstrumentCache(); }
        }

        /// <summary>The instrument shown in the lookup (the first of SelectedInstruments).</summary>
        public IInstrument SelectedInstrument
        {
            get { return selectedInstrument; }
            set
            {
                if (ReferenceEquals(selectedInstrument, value) && !isAllSelected)
                {
                    return;
                }
                selectedInstrument = value;
                selectedInstruments = value != null ? new List<IInstrument> { value } : new List<IInstrument>();
                isAllSelected = false;
                SelectionChanged?.Invoke();
            }
        }

        /// <summary>The instruments selected in a lookup that takes several.</summary>
        public List<IInstrument> SelectedInstruments
        {
            get { return selectedInstruments; }
            set
            {
                selectedInstruments = value ?? new List<IInstrument>();
                selectedInstrument = selectedInstruments.FirstOrDefault();
                isAllSelected = false;
                SelectionChanged?.Invoke();
            }
        }

        /// <summary>The "All" entry is selected (every instrument).</summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected == value)
                {
                    return;
                }
                isAllSelected = value;
                SelectionChanged?.Invoke();
            }
        }

        /// <summary>
        /// The lookup's list: the instruments the last search found, else (after a reset) all it offers; empty until
        /// the lookup is reset with the instrument cache loaded (IsEmpty). The up/down arrows step through it.
        /// </summary>
        public List<IInstrument> LookupInstruments
        {
            get { return lookupInstruments; }
        }

        /// <summary>The instruments the lookup offers without a search (the cache's, narrowed to the lookup's types).</summary>
        public List<IInstrument> AllInstruments
        {
            get
            {
                InstrumentStore cache = DataStore;
                return cache == null ? new List<IInstrument>() : Filter(Offered(cache), null, null);
            }
        }

        /// <summary>A search is running.</summary>
        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                if (isBusy == value)
                {
                    return;
                }
                isBusy = value;
                StateChanged?.Invoke();
            }
        }

        /// <summary>The selection can't be changed by the user.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>The lookup searches only (no drop-down list of all instruments).</summary>
        public bool IsSearchOnly { get; set; }

        /// <summary>The drop-down list hides the option instruments.</summary>
        public bool HideOptions { get; set; }

        /// <summary>The lookup selects an option's underlier (the option master) rather than one option.</summary>
        public bool IsOptionMasterLookupMode { get; set; }

        /// <summary>
        /// The instrument the lookup is to show before it has been loaded (its description, set by an owner that
        /// resolves it later); the lookup shows its name while no instrument is selected. Null: none.
        /// </summary>
        public InstrumentDescription ForcedDescription { get; set; }

        /// <summary>What a search offers (all instruments or the lookup's list only).</summary>
        public LookupInstrumentType InputMode { get; set; }

        /// <summary>The kinds of instruments offered (options, forwards, portfolio instruments ...).</summary>
        public SymbolOptions2 InstrumentTypeMask { get; set; } = SymbolOptions2.All | SymbolOptions2.Portfolio;

        /// <summary>The instrument types offered (null: all).</summary>
        public HashSet<InstrumentTypeEnum> InstrumentTypes { get; set; }

        /// <summary>The instruments are listed in the order of their symbols (otherwise as the instrument cache gives them).</summary>
        public bool SortBySymbol { get; set; }

        /// <summary>At most this many instruments are listed (null: no limit).</summary>
        public byte? LookupLimit { get; set; }

        /// <summary>The lookup starts on its default instrument (as the order entry that makes it asks).</summary>
        public bool UseDefaultSelection { get; set; }

        /// <summary>Instruments for which this gives true are not offered (null: none excluded).</summary>
        public Func<IInstrument, bool> ExcludeFilter { get; set; }

        /// <summary>
        /// Reloads the lookup's list (the instruments it offers) and selects the given instrument; with none, the one
        /// instrument selected is taken again from the session's instrument cache (a new session's object after a
        /// reconnect, so the lookup's owner subscribes it again).
        /// </summary>
        public Task ResetAsync(IInstrument lastInstrument)
        {
            ResetSearch();
            if (lastInstrument == null && selectedInstrument != null && selectedInstruments.Count == 1 && !isAllSelected)
            {
                lastInstrument = DataStore?.FindInstrument(selectedInstrument.InstrumentDescription);
            }
            if (lastInstrument != null)
            {
                SelectedInstrument = OptionRootOf(lastInstrument);
            }
            return Task.FromResult(0);
        }

        /// <summary>Drops the last search's result (a running search is cancelled): the list is again all the lookup offers.</summary>
        public void ResetSearch()
        {
            searchCancellation?.Cancel();
            lookupInstruments = AllInstruments;
        }

        /// <summary>
        /// The instruments whose name contains the pattern (all offered instruments for an empty pattern), of the
        /// given exchanges and types when those are given. A newer search cancels this one.
        /// </summary>
        public async Task<LookupResult> SearchAsync(string pattern, List<string> exchanges, List<InstrumentTypeEnum> instrumentTypes, bool searchCache, bool includeStrikes, LookupInstrumentType mode)
        {
            searchCancellation?.Cancel();
            CancellationTokenSource cancellation = new CancellationTokenSource();
            searchCancellation = cancellation;
            InstrumentStore cache = DataStore;
            if (cache == null)
            {
                return new LookupResult(null);
            }
            IsBusy = true;
            try
            {
                List<IInstrument> found = await Task.Run(() =>
                {
                    List<IInstrument> candidates = IsOptionMasterLookupMode && !string.IsNullOrEmpty(pattern)
                        ? Offered(cache).Where(x => x.ForwardBaseInstrument?.ShortName?.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0).ToList()
                        : searchCache && !string.IsNullOrEmpty(pattern)
                        ? cache.FilterInstrumentsByPattern(pattern)
                        : Offered(cache);
                    if (mode == LookupInstrumentType.InstrumentListOnly && selectedInstruments.Count > 0)
                    {
                        candidates = candidates.Where(selectedInstruments.Contains).ToList();
                    }
                    return Filter(candidates, exchanges, instrumentTypes);
                });
                if (cancellation.IsCancellationRequested)
                {
                    return new LookupResult(null, true);
                }
                lookupInstruments = found;
                return new LookupResult(new List<IInstrument>(found));
            }
            finally
            {
                if (ReferenceEquals(searchCancellation, cancellation))
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// The instrument of a description (a list of one, or an empty list when the cache has none); without a
        /// description the result has no list, so the lookup looks its text up by name.
        /// </summary>
        public async Task<LookupResult> FindInstrumentsAsync(InstrumentDescription description, bool skipSearchByName)
        {
            InstrumentStore cache = DataStore;
            if (description == null || cache == null)
            {
                return new LookupResult(null);
            }
            IInstrument instrument = OptionRootOf(await cache.FindInstrumentAsync(description));
            if (instrument == null && !skipSearchByName)
            {
                return new LookupResult(null);
            }
            return new LookupResult(instrument != null ? new List<IInstrument> { instrument } : new List<IInstrument>());
        }

        /// <summary>The instrument of that name (or display name), or null.</summary>
        public Task<IInstrument> FindByNameAsync(string name, bool useDisplayName)
        {
            InstrumentStore cache = DataStore;
            if (cache == null || string.IsNullOrEmpty(name))
            {
                return Task.FromResult<IInstrument>(null);
            }
            return Task.Run(() => OptionRootOf(cache.GetInstrumentByName(name.Trim(), useDisplayName) ?? cache.GetInstrumentByName(name.Trim(), !useDisplayName)));
        }

        /// <summary>The option series (expirations) of an underlier on an exchange.</summary>
        public List<IInstrument> GetExpirations(MarketDataSource request)
        {
            return DataStore?.GetOptionChain(request) ?? new List<IInstrument>();
        }

        /// <summary>The futures contracts of an underlier on an exchange.</summary>
        public List<IInstrument> GetContracts(MarketDataSource request)
        {
            return DataStore?.GetFutureChain(request) ?? new List<IInstrument>();
        }

        /// <summary>The options of an underlier whose name contains the filter text.</summary>
        public List<IInstrument> FindOptionInstruments(IInstrument underlier, string filter)
        {
            List<IInstrument> options = GetExpirations(new MarketDataSource(underlier));
            return string.IsNullOrEmpty(filter)
                ? options
                : options.Where(x => x?.DisplayName != null && x.DisplayName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        /// <summary>The exchanges of the offered instruments.</summary>
        public List<string> GetAllFilteredExchangesList()
        {
            return DataStore?.GetExchanges() ?? new List<string>();
        }

        public void Dispose()
        {
            searchCancellation?.Cancel();
            SelectionChanged = null;
            StateChanged = null;
        }

        /// <summary>
        /// The instruments of the lookup's kinds; in option master mode the option roots (one a underlier, holding
        /// its expirations and strikes), which a search finds by their underlier's name.
        /// </summary>
        /// <summary>
        /// In option master mode the lookup chooses the option root itself: an underlier found by description or
        /// name stands for the offered option root based on it. Otherwise (or with no such root) the instrument.
        /// </summary>
        private IInstrument OptionRootOf(IInstrument instrument)
        {
            InstrumentStore cache = DataStore;
            if (!IsOptionMasterLookupMode || instrument == null || cache == null)
            {
                return instrument;
            }
            return Offered(cache).FirstOrDefault(x => ReferenceEquals(x.ForwardBaseInstrument, instrument)) ?? instrument;
        }

        private List<IInstrument> Offered(InstrumentStore cache)
        {
            return IsOptionMasterLookupMode ? cache.GetAllOptionInstruments() : cache.GetInstrumentsByType(InstrumentTypeMask);
        }

        private List<IInstrument> Filter(List<IInstrument> instruments, List<string> exchanges, List<InstrumentTypeEnum> instrumentTypes)
        {
            IEnumerable<IInstrument> result = instruments.Where(x => x != null);
            if (HideOptions)
            {
                result = result.Where(x => x.InstrType != InstrumentTypeEnum.OPTIONS);
            }
            if (InstrumentTypes != null && InstrumentTypes.Count > 0)
            {
                result = result.Where(x => InstrumentTypes.Contains(x.InstrType));
            }
            if (instrumentTypes != null && instrumentTypes.Count > 0)
            {
                result = result.Where(x => instrumentTypes.Contains(x.InstrType));
            }
            if (exchanges != null && exchanges.Count > 0)
            {
                result = result.Where(x => exchanges.Contains(x.TradingExchange));
            }
            if (ExcludeFilter != null)
            {
                Func<IInstrument, bool> exclude = ExcludeFilter;
                result = result.Where(x => !exclude(x));
            }
            if (SortBySymbol)
            {
                result = result.OrderBy(x => x.ShortName, StringComparer.OrdinalIgnoreCase);
            }
            if (LookupLimit.HasValue)
            {
                result = result.Take(LookupLimit.Value);
            }
            return result.ToList();
        }
    }
}
