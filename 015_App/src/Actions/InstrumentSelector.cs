/*
 * Keeps a filtered list of instruments taken from an instrument provider, plus a selection over
 * that list, and runs symbol lookups against the list or the provider. The constructor subscribes
 * to provider events that add, remove or replace instruments, and those handlers keep the list and
 * the selection in step. FillInstrumentsList fills the list through IsInstrAllowed. ReloadAsync
 * rebuilds the list and restores a default or the previous selection. FindInstrumentAsync and
 * SearchInstrumentsAsync each own a cancellation source, so a newer call of the same kind cancels
 * the older one. Every selection change goes through SelectedInstrumentChanged, and Dispose must
 * be called to detach the event handlers.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Threading.Tasks;
using System.Threading;
using LorbeVik.Cache.Instruments;
using System.Collections.Generic;
using System.Linq;
using AppPaths;
using BrokerModels;
using TalnoNor.Workspaces;
using PatternComparer = AccountLookup.InstrumentComparer;
using IInstrumentCache = Charting.IInstrumentProvider;
using InstrumentQuery = Charting.MarketDataSource;
using TradeCacheIndex = TradeHistory.DataCache2;
using IDestinationInstrument = Trading.Orders.PortfolioInstrument;
using LogType = OrderTypes.QuoteField2;

namespace Actions
{
    /// <summary>
    /// Shares two lists: _lookupedInstrumentDescriptions is the candidate list, and
    /// _selectedInstrumentDescriptions is the current selection, whose first item is
    /// SelectedInstrument.
    /// </summary>
    public class InstrumentSelector:
        IDisposable
    {
        /// <summary>
        /// When false, IsInstrAllowed and OnAddMainInstrument reject destination instruments whose
        /// panel is DestinationPanel.Hidden.
        /// </summary>
        bool _includeDestinations = false;
        public bool IncludeDestinations { get => _includeDestinations; set => _includeDestinations = value; }
        /// <summary>
        /// These three flags are read from LookupInstrumentType. ShowOptions decides whether
        /// OPTIONS are allowed and whether SearchInstrumentsAsync adds OPTIONS to its default
        /// types. AutoAddNewInstruments gates OnAddMainInstrument and the portfolio matches in
        /// searches. ShowSpreads decides whether NON_FIXED instruments are allowed.
        /// </summary>
        public bool ShowOptions => LookupInstrumentType.HasFlag(InstrumentTypeFlags.Stock);
        public bool AutoAddNewInstruments => LookupInstrumentType.HasFlag(InstrumentTypeFlags.COMBO_STRATEGY);
        public bool ShowSpreads => LookupInstrumentType.HasFlag(InstrumentTypeFlags.Future);
        /// <summary>
        /// ReloadAsync falls back to SetDefaultSelection without an explicit or previous instrument
        /// only while this is true.
        /// </summary>
        public bool AutoSelectDefault = true;
        /// <summary>
        /// Null means no filter. Otherwise only instruments with this exact delivery method pass
        /// IsInstrAllowed and both search branches.
        /// </summary>
        public byte? DeliveryMethodFilter = null;
        public InstrumentDescription SelectedDescription = null;
        /// <summary>
        /// Passed to DescriptionProvider.SearchInstruments; subclasses override it to switch the
        /// provider's search mode.
        /// </summary>
        public virtual bool IsOptionMasterLookupMode => false;

        bool _isInLoadingState = false;
        /// <summary>
        /// FindInstrumentAsync sets this true around the background provider lookup. While it is
        /// true, MultiDataCache_OnAddInstrumentEvent does not auto-select newly added instruments.
        /// </summary>
        public bool IsLoading 
        {
            get{
                return _isInLoadingState;
            }
            private set{
                // The event fires on every assignment, including one that does not change the
                // value.
                _isInLoadingState = value;
                LoadingStateChanged?.Invoke();
            }
        }

        /// <summary>
        /// Reads the first selected item, or null when nothing is selected. Setting it replaces the
        /// whole selection with zero or one item.
        /// </summary>
        public IInstrument SelectedInstrument 
        {
            get
            {
                if (_selectedInstrumentDescriptions.Count == 0)
                {
                    return null;
                }
                return _selectedInstrumentDescriptions[0];
            }
            set
            {
                // Reassigning the only selected instrument returns early, so listeners are not
                // notified again.
                if(_selectedInstrumentDescriptions.Count == 1 && _selectedInstrumentDescriptions[0] == value) { return; }
                if (value != null)
                {
                    // Goes through the SelectedInstruments setter, so a running search is
                    // cancelled and SelectedInstrumentChanged fires.
                    SelectedInstruments = new List<IInstrument>(new []{value});
                }
                else
                {
                    SelectedInstruments = new List<IInstrument>();
                }
                if (_selectedInstrumentDescriptions.Count > 0)
                {
                    // Remembers the description, so ReloadAsync can find the same instrument again
                    // after the list is rebuilt.
                    workingInstrumentDescription = _selectedInstrumentDescriptions[0]?.InstrumentDescription;
                }
            }
        }

        public List<IInstrument> SelectedInstruments 
        {
            get => _selectedInstrumentDescriptions;
            set 
            {
                CancelAutocomplete();
                // Copies the incoming list, so later changes to the caller's list do not alter the
                // selection.
                _selectedInstrumentDescriptions = value != null ? new List<IInstrument>(value) : new List<IInstrument>();
                SelectAllInstruments = _selectedInstrumentDescriptions.Count > 1 && _selectedInstrumentDescriptions.Count == _lookupedInstrumentDescriptions.Count;
                SelectedInstrumentChanged?.Invoke();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; the concrete-list factory adds to it directly.
        /// </summary>
        public List<IInstrument> AllInstruments => _lookupedInstrumentDescriptions;

        public event NotificationHandler SelectedInstrumentChanged;
        public event NotificationHandler LoadingStateChanged;

        /// <summary>
        /// One source per operation kind: autocomplete for FindInstrumentAsync, lookup for
        /// SearchInstrumentsAsync, and the third for ReloadAsync. Starting an operation cancels the
        /// previous source of its kind.
        /// </summary>
        private CancellationTokenSource autocompleteCancellationTokenSource = null;
        private CancellationTokenSource lookupCancellationTokenSource = null;
        private CancellationTokenSource setdefaultinstrCancellationTokenSource = null;
        bool allowMultiSelection = false;
        /// <summary>
        /// Taken only when FindInstrumentAsync cancels the previous autocomplete source.
        /// </summary>
        private readonly object lockObject = new object();

        public bool SelectAllInstruments 
        {
            get
            {
                return allowMultiSelection;
            }
            // Setting false only records the flag and leaves the selection as it is. Setting true
            // replaces the selection with every instrument in the list.
            set{
                if(allowMultiSelection == value) { return; }
                allowMultiSelection = value;
                if(!allowMultiSelection)
                {
                    return;
                }
                _selectedInstrumentDescriptions.Clear();
                _selectedInstrumentDescriptions.AddRange(_lookupedInstrumentDescriptions);
                SelectedInstrumentChanged?.Invoke();
            }
        }

        public IInstrumentCache Cache => DescriptionProvider;

        public HashSet<LorbeVik.Cache.Instruments.InstrumentTypeEnum> ExcludedTypes
        {
            get
            {
                return exceptInstruments;
            }
            set
            {
                exceptInstruments = value;
            }
        }

        /// <summary>
        /// SetDefaultSelection and MultiDataCache_OnAddInstrumentEvent lock on this list object
        /// itself.
        /// </summary>
        protected List<IInstrument> _lookupedInstrumentDescriptions = null;
        protected List<IInstrument> _selectedInstrumentDescriptions  = new List<IInstrument>();
        /// <summary>
        /// Default lookup types; the factories overwrite the whole value through their object
        /// initializers.
        /// </summary>
        protected InstrumentTypeFlags LookupInstrumentType = InstrumentTypeFlags.Future | InstrumentTypeFlags.Stock | InstrumentTypeFlags.COMBO_STRATEGY;
        /// <summary>
        /// Returning true for an instrument excludes it from the list, from find results and from
        /// search results.
        /// </summary>
        protected Predicate<IInstrument> skipInstrumentPredicate;

        /// <summary>
        /// Instrument types removed from the list, from FindInstrumentAsync results and from the
        /// type list passed to provider searches.
        /// </summary>
        HashSet<LorbeVik.Cache.Instruments.InstrumentTypeEnum> exceptInstruments = null;
        protected IInstrumentCache DescriptionProvider = null;
        /// <summary>
        /// The description of the last single selection, or the first description requested while
        /// the list was still empty. ReloadAsync uses it to restore the selection.
        /// </summary>
        private InstrumentDescription workingInstrumentDescription;

        /// <summary>
        /// Uses the instrument cache of the current user session.
        /// </summary>
        public InstrumentSelector() : this(global::Charting.UserSession.Current.GetInstrumentCache()) { }
        public InstrumentSelector(IInstrumentCache source) {
            this.DescriptionProvider = source;
            _lookupedInstrumentDescriptions = new List<IInstrument>();
            SelectedDescription = null;
            // These subscriptions keep the instance reachable from the provider until Dispose
            // removes them.
            DescriptionProvider.InstrumentChanged += MultiDataCache_OnAddInstrumentEvent;
            if (DescriptionProvider.InstrumentCache != null)
            {
                DescriptionProvider.InstrumentCache.InstrumentAdded += OnAddMainInstrument;
                DescriptionProvider.InstrumentCache.InstrumentRemoved += OnRemoveMainInstrument;
                DescriptionProvider.InstrumentCache.InstrumentReplaced += OnUpdateMainInstrument;
            }
            // In backtest mode the Stock flag is cleared, which also turns ShowOptions off.
            if (Utils.StandardOEMBacktest) { LookupInstrumentType &= ~InstrumentTypeFlags.Stock; }
        }

        /// <summary>
        /// Clears both lists without raising SelectedInstrumentChanged, then refills the list. With
        /// no defaultInstrument given, it looks up workingInstrumentDescription with name matching
        /// allowed. Any exception is swallowed, including cancellation by a newer reload, so
        /// awaiting callers never see a failure.
        /// </summary>
        public async Task ReloadAsync(IInstrument defaultInstrument = null) {
            if (setdefaultinstrCancellationTokenSource != null)
            {
                setdefaultinstrCancellationTokenSource.Cancel();
                setdefaultinstrCancellationTokenSource = null;
            }
            CancellationTokenSource reloadCts = new CancellationTokenSource();
            setdefaultinstrCancellationTokenSource = reloadCts;
            try {
                IInstrument defInstr = null;
                _lookupedInstrumentDescriptions.Clear();
                _selectedInstrumentDescriptions.Clear();
                FillInstrumentsList();
                if (defaultInstrument == null)
                {
                    Toggle found = await FindInstrumentAsync(workingInstrumentDescription, false);
                    if (found != null && found.LookupedInstruments != null && found.LookupedInstruments.Count > 0)
                    {
                        defInstr = found.LookupedInstruments[0];
                    }
                }
                // If a newer ReloadAsync replaced and cancelled this source during the await, this
                // throws into the empty catch, so an older reload does not overwrite the newer
                // selection.
                reloadCts.Token.ThrowIfCancellationRequested();
                // Selection is skipped only when auto-select is off and neither an explicit nor a
                // previous instrument exists.
                if (AutoSelectDefault || defaultInstrument != null || defInstr != null) SetDefaultSelection(defaultInstrument, defInstr);
            } catch {
            } finally {
                // Disposes only when this call still owns the source; a newer reload has already
                // replaced it otherwise.
                if (setdefaultinstrCancellationTokenSource == reloadCts)
                {
                    setdefaultinstrCancellationTokenSource.Dispose();
                    setdefaultinstrCancellationTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Priority is the explicit instrument, then the previous instrument, then the provider's
        /// default description. Because it is async void, callers do not await it and continue at
        /// its first incomplete await.
        /// </summary>
        protected virtual async void SetDefaultSelection(IInstrument defaultInstrument, IInstrument previouseInstrument)
        {
            var defaultSettingsInstrument = defaultInstrument?? previouseInstrument?? await DescriptionProvider.FindInstrumentAsync(InstrumentDescription.DefaultInstrumentDescription);
            lock (_lookupedInstrumentDescriptions)
            {
                // A future or option may arrive as a different object with the same description;
                // it is swapped for the list's own instance. If none matches it becomes null, and
                // the first list item is used instead.
                if (defaultSettingsInstrument != null && defaultSettingsInstrument.isFutureOrOption() && !_lookupedInstrumentDescriptions.Contains(defaultSettingsInstrument))
                {
                    defaultSettingsInstrument = _lookupedInstrumentDescriptions.FirstOrDefault(x => x.InstrumentDescription == defaultSettingsInstrument.InstrumentDescription);
                }
                if (defaultSettingsInstrument != null && _lookupedInstrumentDescriptions.Contains(defaultSettingsInstrument))
                {
                    SelectedInstrument = defaultSettingsInstrument;
                }
                else if(_lookupedInstrumentDescriptions.Count > 0)
                {
                    // With an empty list the selection stays as it was.
                    SelectedInstrument = _lookupedInstrumentDescriptions[0];
                }
            }
        }

        /// <summary>
        /// Appends without clearing, so callers clear first (ReloadAsync) or start with a fresh
        /// list (the factories).
        /// </summary>
        protected virtual void FillInstrumentsList()
        {
            foreach(IInstrument instr in DescriptionProvider.GetInstrumentDescriptions(LookupInstrumentType))
            {
                if(IsInstrAllowed(instr))
                _lookupedInstrumentDescriptions.Add(instr);
            }
        }

        /// <summary>
        /// Returns null for a null description or an unexpected exception. If superseded, returns
        /// IsActive true with a null list; otherwise a list of zero or one instrument.
        /// </summary>
        public async Task<Toggle> FindInstrumentAsync(InstrumentDescription instDescr, bool skipSearchByName = false)
        {
            if (instDescr == null) return null;
            Toggle res = new Toggle();
            if (autocompleteCancellationTokenSource != null)
            {
                lock (lockObject)
                {
                    autocompleteCancellationTokenSource.Cancel();
                    autocompleteCancellationTokenSource = null;
                }
            }
            CancellationTokenSource findCts = new CancellationTokenSource();
            autocompleteCancellationTokenSource = findCts;
            IInstrument defInstrumentDescriptor = null;
            try
            {
                try
                {
                    // In lookup-only mode the local list is tried first, then the provider on a
                    // thread-pool task. Otherwise only the local list is searched, always
                    // including the name match.
                    if(DescriptionProvider.IsLookupOnlyMode())
                    {
                        // Cancels any pending SearchInstrumentsAsync so its results cannot arrive
                        // after this lookup.
                        CancelAutocomplete();
                        defInstrumentDescriptor = FindInstrument(instDescr, skipSearchByName);
                        if (defInstrumentDescriptor == null)
                        {
                            IsLoading = true;
                            defInstrumentDescriptor = await FindNonFixedInstrumentDescriptorAsync(instDescr);
                            IsLoading = false;
                        }
                    }
                    else
                    {
                        defInstrumentDescriptor = FindInstrument(instDescr, false);
                    }
                    // A newer FindInstrumentAsync cancelled this one while it was awaiting.
                    if (findCts.Token.IsCancellationRequested)
                    {
                        res.IsActive = true;
                        res.LookupedInstruments = null;
                        return res;
                    }
                }
                catch (OperationCanceledException)
                {
                    // After logging, execution continues and builds a result from whatever was
                    // found, usually an empty list.
                    Utils.Log("AdvancedSymbolLookupBaseDataProvider", "OperationCanceledException", LogType.Error);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            finally
            {
                if(autocompleteCancellationTokenSource == findCts) //To clear fast cts from this fast Task
                {
                    autocompleteCancellationTokenSource.Dispose();
                    autocompleteCancellationTokenSource = null;
                }
            }
            res.LookupedInstruments = new List<IInstrument>();
            // An excluded type or a predicate hit yields an empty list, not null, so callers can
            // tell "filtered out" from a failure.
            bool skipInst = defInstrumentDescriptor != null && exceptInstruments != null && exceptInstruments.Contains(defInstrumentDescriptor.InstrType);
            bool skipInstr = defInstrumentDescriptor != null && skipInstrumentPredicate != null && skipInstrumentPredicate(defInstrumentDescriptor);
            if (defInstrumentDescriptor != null && !skipInst && !skipInstr)
            { 
                res.LookupedInstruments.Add(defInstrumentDescriptor);
            }
            return res;
        }

        /// <summary>
        /// Runs the overridable GetNonFixedInstrument on the thread pool, off the caller's thread.
        /// </summary>
        private Task<IInstrument> FindNonFixedInstrumentDescriptorAsync(InstrumentDescription instrDescr)
        {
            return Task<IInstrument>.Factory.StartNew(() => {
                return GetNonFixedInstrument(instrDescr);
            });
        }

        /// <summary>
        /// Searches the provider in lookup-only mode, or the local list otherwise, on a background
        /// task. It waits at most the configured delay; on timeout the returned Toggle has no list
        /// assigned, and the task keeps running. Cancellation by a newer search gives IsActive
        /// true.
        /// </summary>
        public async Task<Toggle> SearchInstrumentsAsync(string pattern, List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool searchInDescription = false, OptionUnderlierMode optionUnderlierMode = OptionUnderlierMode.Default)
        {
            Toggle autocompleteResult = new Toggle();
            
            if (instrumentTypes == null)
            {
                instrumentTypes = new List<InstrumentTypeEnum>{InstrumentTypeEnum.FUTURES, InstrumentTypeEnum.OPTIONS, InstrumentTypeEnum.OPTIONS, InstrumentTypeEnum.FUTURES,
                        InstrumentTypeEnum.OPTIONS,InstrumentTypeEnum.OPTIONS, InstrumentTypeEnum.Spread, InstrumentTypeEnum.EQUITIES,
                        InstrumentTypeEnum.EQUITIES , InstrumentTypeEnum.ETF, InstrumentTypeEnum.ETF, InstrumentTypeEnum.ETF, InstrumentTypeEnum.NON_FIXED, InstrumentTypeEnum.Other};

                // Strategy underlier mode does not get the additional OPTIONS entry.
                if(ShowOptions && optionUnderlierMode != OptionUnderlierMode.Strategy)
                    instrumentTypes.Add(InstrumentTypeEnum.OPTIONS);
            }

            // When the caller supplied instrumentTypes, the excluded types are removed from that
            // same list object.
            if (exceptInstruments != null)
            {
                foreach(var it in exceptInstruments)
                {
                    if (instrumentTypes.Contains(it))
                        instrumentTypes.Remove(it);
                }
            }

            // A new search supersedes the previous one; its running task sees the cancelled token.
            if (lookupCancellationTokenSource != null)
            {
                lookupCancellationTokenSource.Cancel();
                lookupCancellationTokenSource = null;
            }
            CancellationTokenSource autocompleteCts = new CancellationTokenSource();
            lookupCancellationTokenSource = autocompleteCts;
            try
            {
                var task = Task<List<IInstrument>>.Factory.StartNew(() =>
                {
                    // A null or blank pattern gives a null list.
                    if (pattern == null || pattern.Trim() == string.Empty) return null;
                    List<IInstrument> res = new List<IInstrument>();
                    // The upper-cased form is used for local matching; the provider receives the
                    // normalized pattern without upper-casing.
                    string paternUpperCase = SymbolFormatter.Normalize(pattern).ToUpper();
                    if (DescriptionProvider.IsLookupOnlyMode())
                    {
                        GetNonFixedInstrumentList(SymbolFormatter.Normalize(pattern),out res, autocompleteCts.Token, exchanges, instrumentTypes, generateStrikes, DeliveryMethodFilter);
                        // Appends local portfolio instruments whose DisplayName contains the
                        // upper-cased pattern. This comparison is case-sensitive, because
                        // DisplayName itself is not upper-cased here.
                        if (AutoAddNewInstruments && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_INSTRUMENT_PORTFOLIO", null)) 
                        {
                            res.AddRange(_lookupedInstrumentDescriptions.FindAll(x => (!DeliveryMethodFilter.HasValue || x.DeliveryMethod == DeliveryMethodFilter) && x.InstrType == InstrumentTypeEnum.PORTFOLIO && x.DisplayName.Contains(paternUpperCase)));
                        }
                    }
                    else
                    {
                        // DisplayName matching ignores case; Description is matched only when
                        // searchInDescription is set. Portfolio entries whose name contains
                        // SYNTHETIC_HIDDEN are excluded.
                        res = _lookupedInstrumentDescriptions.FindAll(x => 
                        (!DeliveryMethodFilter.HasValue || x.DeliveryMethod == DeliveryMethodFilter) && (x.DisplayName.ToUpper().Contains(paternUpperCase) || (searchInDescription && (x.Description?? string.Empty).ToUpper().Contains(paternUpperCase)))
                        && (x.InstrType != InstrumentTypeEnum.PORTFOLIO || !x.DisplayName.Contains("SYNTHETIC_HIDDEN")));
                    }
                    
                    if(autocompleteCts.Token.IsCancellationRequested)
                    {
                        autocompleteResult.IsActive = true;
                        autocompleteResult.LookupedInstruments = null;
                        return new List<IInstrument>();
                    }
                    else    {
                        if(res != null)
                        {
                            if(skipInstrumentPredicate != null) { res = res.FindAll(x => !skipInstrumentPredicate(x)); }
                            // PatternComparer gets the raw, un-normalized pattern.
                            res.Sort(new PatternComparer(pattern));
                        }
                    }
                    return res;
                }, autocompleteCts.Token);
				// The wait defaults to 10000 ms. A numeric setting such as "2500" gives a 2.5 s
				// wait, and non-numeric text is ignored.
				int defaultLookUpDelay = 10000;
				var delay_str = global::Charting.UserSession.Current.GetSetting("FUNCTION_DEFAULT_LOOKUP_DELAY_MS", null);
				if (!string.IsNullOrEmpty(delay_str))
				{
					if (int.TryParse(delay_str,out var value))
					{
						defaultLookUpDelay = value;
					}
				}
				// Task.Delay with -1 waits indefinitely; other negative values throw, and the
				// general catch turns that into an empty result.
				await Task.WhenAny(task, Task.Delay(defaultLookUpDelay));
                // IsCompleted is also true for faulted or cancelled tasks, and the await then
                // rethrows into the catches below.
                if(task.IsCompleted)
                {
                    autocompleteResult.LookupedInstruments = await task;
                    return autocompleteResult;
                }
                return autocompleteResult;
            }
            catch (OperationCanceledException)
            {
                autocompleteResult.IsActive = true;
                autocompleteResult.LookupedInstruments = null;
                return autocompleteResult;
            }
            catch (Exception)
            {
                return autocompleteResult;
            }
        }

        /// <summary>
        /// Only signals cancellation; the source is replaced and left for the next
        /// SearchInstrumentsAsync.
        /// </summary>
        public void CancelAutocomplete()
        {
            if(lookupCancellationTokenSource != null)
            {
                lookupCancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Returns false for a null instrument; otherwise the provider's return value reports
        /// whether the option-chain request was made, and the provider calls the callback.
        /// </summary>
        public bool TryRequestContractInstruments(Action<List<IInstrument>> callback, IInstrument instrument)
        {
            if(instrument is null)
            {
                return false;
            }
            return DescriptionProvider.LoadOptionChain(callback, instrument.ContractID, instrument);
        }
        /// <summary>
        /// Passes the query unchanged to the provider's FindInstrumentsByQuery.
        /// </summary>
        public List<IInstrument> QueryInstruments(InstrumentQuery param)
        {
            return DescriptionProvider.FindInstrumentsByQuery(param);
        }

        /// <summary>
        /// Passes the query unchanged to the provider's GetInstrumentsByQuery.
        /// </summary>
        public List<IInstrument> QueryAllInstruments(InstrumentQuery param)
        {
            return DescriptionProvider.GetInstrumentsByQuery(param);
        }

        /// <summary>
        /// Future plus Stock, without COMBO_STRATEGY, so AutoAddNewInstruments is false for
        /// selectors built this way.
        /// </summary>
        public static InstrumentSelector GetStandardTradingAdvancedSymbolLookupDataProvider() { return GetStandardTradingAdvancedSymbolLookupDataProvider(InstrumentTypeFlags.Future | InstrumentTypeFlags.Stock); }

        /// <summary>
        /// The object initializer runs after the constructor and overwrites its backtest
        /// adjustment, so the same flag clearing is repeated here. FillInstrumentsList runs last,
        /// so the final flags and predicate apply to the initial list.
        /// </summary>
        public static InstrumentSelector GetStandardTradingAdvancedSymbolLookupDataProvider(InstrumentTypeFlags lookupInstrumentType, Predicate<IInstrument> skipInstrumentPredicate = null) {
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_INSTRUMENT_PORTFOLIO", null))
            {
                lookupInstrumentType &= ~InstrumentTypeFlags.COMBO_STRATEGY;
            }
            if (Utils.StandardOEMBacktest)
            {
                lookupInstrumentType &= ~InstrumentTypeFlags.Stock;
            }
            InstrumentSelector lookupProvider = new InstrumentSelector() { LookupInstrumentType = lookupInstrumentType, skipInstrumentPredicate = skipInstrumentPredicate};
            lookupProvider.FillInstrumentsList();
            return lookupProvider;
        }

        /// <summary>
        /// The given instruments are added as they are, without IsInstrAllowed filtering, and the
        /// default flags are kept.
        /// </summary>
        public static InstrumentSelector GetStandardTradingAdvancedSymbolLookupDataProvider(IEnumerable<IInstrument> concreteList)
        {
            InstrumentSelector lookupProvider = new InstrumentSelector();
            lookupProvider.AllInstruments.AddRange(concreteList);
            return lookupProvider;
        }

        /// <summary>
        /// The flags are used exactly as given; the constructor's backtest clearing is overwritten
        /// by the initializer.
        /// </summary>
        public static InstrumentSelector GetStandardTradingAdvancedSymbolLookupDataProvider(IInstrumentCache source, InstrumentTypeFlags lookupInstrumentType) {
            InstrumentSelector lookupProvider = new InstrumentSelector(source) { LookupInstrumentType = lookupInstrumentType };
            lookupProvider.FillInstrumentsList();
            return lookupProvider;
        }

        /// <summary>
        /// Returns null when nothing matches. When the list is empty it records the first requested
        /// description as the working one, so a later ReloadAsync can resolve it. With
        /// skipSearchByName, only the TradableId matches are tried.
        /// </summary>
        protected IInstrument FindInstrument(InstrumentDescription instrDescr, bool skipSearchByName = false)
        {
            IInstrument res = null;
            if (_lookupedInstrumentDescriptions.Count >0)
            {
                //Try to find by TradableID and RouteId inside lookup list first
                res = _lookupedInstrumentDescriptions.Find(x => instrDescr.TradableId == x?.InstrumentDescription?.TradableId && instrDescr.RouteId == x?.InstrumentDescription?.RouteId);
                //Then by TradableID only in lookup list
                if (res == null)
                    res = _lookupedInstrumentDescriptions.Find(x => instrDescr.TradableId == x?.InstrumentDescription?.TradableId);
                //Then by InstrumentName only in lookup list
                if(!skipSearchByName && res == null)
                    res = _lookupedInstrumentDescriptions.Find(x => instrDescr.InstrumentName == x?.InstrumentDescription?.InstrumentName);
                //Then by other variants only in lookup list
                if (!skipSearchByName && res == null && InstrumentDescription.IsContiniousTradableId(instrDescr.TradableId))
                    res = _lookupedInstrumentDescriptions.Find(x => x?.InstrumentDescription != null && instrDescr.InstrumentId == x.InstrumentDescription.InstrumentId && (x.InstrumentDescription.IsContiniouse));
            }
            else
            {
                if (workingInstrumentDescription == null)
                    workingInstrumentDescription = instrDescr;
            }
            return res;
        }

        /// <summary>
        /// Override point for provider searches; the base passes null as the first provider
        /// argument.
        /// </summary>
        protected virtual void GetNonFixedInstrumentList(string pattern, out List<IInstrument> res, CancellationToken cancellationToken, List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, byte? deliveryMethod = null)
        {
            res = DescriptionProvider.SearchInstruments(null, cancellationToken, pattern, exchanges, instrumentTypes, generateStrikes, IsOptionMasterLookupMode, deliveryMethod);
        }

        /// <summary>
        /// Override point; the base resolves the description through the provider.
        /// </summary>
        protected virtual IInstrument GetNonFixedInstrument(InstrumentDescription instrDescr)
        {
            return DescriptionProvider.FindInstrument(instrDescr);
        }

        /// <summary>
        /// Runs GetNonFixedInstrumentByName on a thread-pool task.
        /// </summary>
        internal Task<IInstrument> GetNonFixedInstrumentByNameAsync(string text, string id, string route, bool useDisplayName)
        {
            return Task<IInstrument>.Factory.StartNew(() => {
                return GetNonFixedInstrumentByName(text, id, useDisplayName);
            });
        }
        /// <summary>
        /// The base asks the provider by name; useDisplayName chooses which name is matched.
        /// </summary>
        protected virtual IInstrument GetNonFixedInstrumentByName(string text, string id, bool useDisplayName = false)
        {            
            return DescriptionProvider.GetInstrumentByName(text, useDisplayName);
        }

        /// <summary>
        /// Runs only when the session enables option-chain lookup. It adds each allowed instrument
        /// not already listed, and sender is null when OnAddMainInstrument calls it. The first
        /// added instrument is auto-selected only if nothing is selected, no lookup is loading and
        /// the provider is not in lookup-only mode.
        /// </summary>
        protected virtual void MultiDataCache_OnAddInstrumentEvent(TradeCacheIndex sender, IInstrument[] instr)
        {
            if(!global::Charting.UserSession.Current.OptionChainInstrumentsLookup()) { return; }
            for (int i = 0; i < instr.Length; i++)
            {
                if (IsInstrAllowed(instr[i]) && !_lookupedInstrumentDescriptions.Contains(instr[i]))
                {
                    if(skipInstrumentPredicate == null || !skipInstrumentPredicate(instr[i]))
                    {
                        lock (_lookupedInstrumentDescriptions)
                        {
                            _lookupedInstrumentDescriptions.Add(instr[i]);
                        }
                        if (SelectedInstrument == null && !IsLoading && !DescriptionProvider.IsLookupOnlyMode())
                        {
                            SelectedInstrument = instr[i];
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Resolves the description through the session's market listener and adds the instrument
        /// through the handler above. If the instrument ends up selected, for example by
        /// auto-selection there, listeners are notified again.
        /// </summary>
        private void OnAddMainInstrument(InstrumentDescription s)        {
            if(!global::Charting.UserSession.Current.OptionChainInstrumentsLookup() || !AutoAddNewInstruments) { return; }
            IInstrument inst = global::Charting.UserSession.Current.MarketListenerProvider().FindByDescription(s);
            if (inst is not null) {
                if (!IncludeDestinations)
                {
                    IDestinationInstrument destination = inst as IDestinationInstrument;
                    if (destination is not null && destination.GetDestinationPanel() == DestinationPanel.Hidden) { return; }
                }
                List<IInstrument> list = new() { inst };
                MultiDataCache_OnAddInstrumentEvent(null, list.ToArray());
                if (SelectedInstruments.Contains(inst) && (SelectedInstrumentChanged is not null))
				{
                    SelectedInstrumentChanged();
				}
                
            }
        }

        /// <summary>
        /// Leaves the list unchanged; it only notifies listeners when the selected instrument's
        /// description equals the replacement description.
        /// </summary>
        private void OnUpdateMainInstrument(InstrumentDescription oldInstrDesc, InstrumentDescription newInstrDesc)
        {
            if(SelectedInstrument is not null)
			{
                if(SelectedInstrument.InstrumentDescription == newInstrDesc)
				{
                    SelectedInstrumentChanged?.Invoke();
				}
			}
        }

        /// <summary>
        /// Removes only the first matching instrument. If it was selected and others remain,
        /// listeners are notified; if the selection became empty, SetDefaultSelection picks the
        /// default or first instrument.
        /// </summary>
        private void OnRemoveMainInstrument(InstrumentDescription s)
        {
            IInstrument removedInstrument = _lookupedInstrumentDescriptions.Find(x => x.InstrumentDescription.Equals(s));
            if(removedInstrument != null ) 
            { 
                _lookupedInstrumentDescriptions.Remove(removedInstrument);
                if(_selectedInstrumentDescriptions.Contains(removedInstrument))
                {
                    _selectedInstrumentDescriptions.Remove(removedInstrument);
                    if (_selectedInstrumentDescriptions.Count >0)
                    {
                        if (SelectedInstrumentChanged != null)
                        {
                            SelectedInstrumentChanged.Invoke();
                        }
                    }
                    else {
                        SetDefaultSelection(null,null);
                    }
                }
            }
        }

        /// <summary>
        /// Each check can only reject, so an instrument must pass all of them; a null instrument is
        /// always rejected.
        /// </summary>
        private bool IsInstrAllowed(IInstrument instrument)
        {
            if(instrument == null)
            {
                return false;
            }
			if (instrument.InvisibleByUpdateHideRouteMode)
			{
				return false;
			}
			if (!ShowOptions && instrument.InstrType == InstrumentTypeEnum.OPTIONS)
            {
                return false;
            }
            if (!ShowSpreads && instrument.InstrType == InstrumentTypeEnum.NON_FIXED)
            {
				return false;
			}
            if(DeliveryMethodFilter is not null && instrument.DeliveryMethod != DeliveryMethodFilter) { return false; }
            if (skipInstrumentPredicate != null && skipInstrumentPredicate(instrument))
            {
                return false;
            }
            if (!IncludeDestinations)
            {
                IDestinationInstrument destination = instrument as IDestinationInstrument;
                if (destination is not null && destination.GetDestinationPanel() == DestinationPanel.Hidden)
                {
                    return false;
                }
            }
            if (exceptInstruments != null && exceptInstruments.Contains(instrument.InstrType))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detaches the same handlers the constructor attached; InstrumentCache is null-checked
        /// because that subscription was conditional.
        /// </summary>
        public void Dispose()
        {
            DescriptionProvider.InstrumentChanged -= MultiDataCache_OnAddInstrumentEvent;
            if (DescriptionProvider.InstrumentCache!=null) 
            { 
                DescriptionProvider.InstrumentCache.InstrumentAdded -= OnAddMainInstrument;
                DescriptionProvider.InstrumentCache.InstrumentRemoved -= OnRemoveMainInstrument;
                DescriptionProvider.InstrumentCache.InstrumentReplaced -= OnUpdateMainInstrument;
            }            
        }

        /// <summary>
        /// Passes the provider's exchange list through.
        /// </summary>
        public List<string> GetExchangeNames()
        {
           return DescriptionProvider.GetExchanges();
        }
    }
}
