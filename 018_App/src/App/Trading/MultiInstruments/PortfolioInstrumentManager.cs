/*
 * Keeps the portfolio's synthetic instruments in one dictionary keyed by display name and
 * announces every change to it through events. Register and Unregister are how entries enter and
 * leave. RenameInstrument moves an entry to a new key once a lookup through the instrument lookup
 * aggregator finds no instrument with that name. ActiveInstruments turns the dictionary into plain
 * SyntheticInstrument records and back. Load replays pending records through ActiveInstruments on
 * the object returned by UserSession.Current.Portfolios(). Save only raises RegistryChanged, so
 * snapshot keepers read ActiveInstruments again.
 */
namespace App.Trading.MultiInstruments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using App.DataSource;
    using global::Trading.Orders;
    using LorbeVik.Cache.Instruments;
    using OrderTypes;
    
    public class PortfolioInstrumentManager : IInstrumentRegistry
    {
        #region Fields

        /// <summary>
        /// On instrument added to portfolio.
        /// </summary>
        public event Action<InstrumentDescription> InstrumentAdded;

        /// <summary>
        /// On instrument removed form portfolio.
        /// </summary>
        public event Action<InstrumentDescription> InstrumentRemoved;

        /// <summary>
        /// Portfolio instrument change name.
        /// </summary>
        public event Action<InstrumentDescription, InstrumentDescription> InstrumentReplaced;

        /// <summary>
        /// Portfolio instrument symbols have been changed.
        /// </summary>
        public event Action<InstrumentDescription> InstrumentUpdated;

        /// <summary>
        /// Raised when the listeners that keep the snapshots are to take them anew.
        /// </summary>
        public event Action RegistryChanged;

        /// <summary>
        /// Symbols that are not allowed in instrument names.
        /// </summary>
        private char[] forbiddenNamesSymbols = new char[] { ',', ':', ';', '$', '(', ')', '%', '.', '/', '\'', '*', '|' };

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PortfolioInstrumentManager"/> class.
        /// </summary>
        /// <param name="multiDataCache">The multiDataCache.</param>
        /// <param name="instruments">The instruments.</param>
        public PortfolioInstrumentManager(TradeHistory.TradingDataManager multiDataCache, InstrumentLookupAggregator instruments)
        {
            // The dictionary starts empty; entries only arrive through Register, either directly
            // or through CreateInstrument and the ActiveInstruments setter.
            this.instruments = new Dictionary<string, global::Trading.Orders.PortfolioInstrument>();
            // Passed to every PortfolioInstrument this class constructs.
            this.multiDataCache = multiDataCache;
            // Used only by RenameInstrument, to check whether a new name is already known as an
            // instrument.
            this.instrumentsResponseCache = instruments;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Determines whether the list contains an instrument with the specified name.
        /// </summary>
        /// <param name="symbol">instrument symbol.</param>
        /// <returns>True - if instrument contains.</returns>
        public bool ContainsName(string symbol)
        {
            // ContainsName, ContainsId and FindInstrument all look up the same display-name key; a
            // null symbol makes Dictionary.ContainsKey throw ArgumentNullException.
            if (this.instruments.ContainsKey(symbol))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rename the specified instrument.
        /// </summary>
        /// <param name="mlt">MultyLegInstrument.</param>
        /// <param name="newName">New name.</param>
        /// <returns>Error text, or an empty string.</returns>
        public async Task<string> RenameInstrument(global::Trading.Orders.PortfolioInstrument mlt, string newName)
        {
            // Any exception thrown inside, including one from the asynchronous lookup, is caught
            // and ends in the same empty-string result as a success; if it comes before the key
            // swap the dictionary is left as it was.
            try
            {
                if (string.IsNullOrEmpty(newName))
                {
                    return string.Empty;
                }

                // An unchanged name is a no-op with no event, which also keeps the later
                // add-then-remove from deleting the entry under its own key.
                if (mlt == null || mlt.DisplayName == newName)
                {
                    return string.Empty;
                }

                InstrumentDescription oldName = mlt.InstrumentDescription;
                // The new description is derived from the old one so only the name differs; it
                // serves solely for the collision lookup.
                InstrumentDescription newInstrumentDescr = oldName.ChangeName(newName);

                // Any non-null result means the name is taken and a translated message is
                // returned; this check runs before the forbidden-character check, so a taken name
                // with forbidden characters reports the name clash.
                var instrumentDescriptor = await instrumentsResponseCache.GetInstrumentAsync(newInstrumentDescr);
                
                if (instrumentDescriptor != null)
                {
                    return global::Charting.Localization2.Translate("panel.PortfolioInstruments.NameIsUsed");
                }

                // The message is the translated text followed by every forbidden character quoted
                // and comma-separated; TrimEnd strips the trailing ", " after the last one, giving
                // "... '*', '|'".
                if (newName.IndexOfAny(forbiddenNamesSymbols) != -1)
                {
                    var symbols = new System.Text.StringBuilder();
                    foreach (var sym in forbiddenNamesSymbols)
                    {
                        symbols.Append("'" + sym + "', ");
                    }

                    return global::Charting.Localization2.Translate("panel.PortfolioInstruments.ForbiddenSymbols") + symbols.ToString().TrimEnd(new char[] { ' ', ',' });
                }

                // A name made only of spaces passes the earlier checks and is refused here with an
                // empty string, so nothing is renamed.
                if (newName.Trim() == string.Empty)
                {
                    return string.Empty;
                }

                string oldname = mlt.DisplayName;

                // The entry is added under the new key before the old key is removed, so the
                // instance is present in the dictionary at every step of the swap.
                this.instruments[newName] = mlt;
                this.instruments.Remove(oldname);

                // Rename runs after the key swap, so InstrumentReplaced receives the description
                // captured before the rename and the one read after it.
                mlt.Rename(newName);
                this.InstrumentReplaced?.Invoke(oldName, mlt.InstrumentDescription);
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Tells the listeners that keep the snapshots to take them anew.
        /// </summary>
        public void Save()
        {
            this.RegistryChanged?.Invoke();
        }

        /// <summary>
        /// Reloads the application's instrument list.
        /// </summary>
        public void Load()
        {
            // IsLoaded reads true while the pending list is replayed and saved, and is set back to
            // false at the end.
            global::Charting.UserSession.Current.Portfolios().IsLoaded = true;

            if (global::Charting.UserSession.Current.Portfolios().PendingInstruments != null)
            {
                // Whatever was pending is pushed through the ActiveInstruments setter, which builds
                // and registers instruments. PendingInstruments is then nulled so the same items are
                // not loaded twice.
                global::Charting.UserSession.Current.Portfolios().ActiveInstruments = global::Charting.UserSession.Current.Portfolios().PendingInstruments;
                global::Charting.UserSession.Current.Portfolios().PendingInstruments = null;
            }

            // Saving happens whether or not anything was pending.
            global::Charting.UserSession.Current.Portfolios().Save();
            global::Charting.UserSession.Current.Portfolios().IsLoaded = false;
        }

        #endregion


        #region fileds

        /// <summary>
        /// The instruments.
        /// </summary>
        private Dictionary<string, global::Trading.Orders.PortfolioInstrument> instruments;

        /// <summary>
        /// The multi data cache.
        /// </summary>
        private TradeHistory.TradingDataManager multiDataCache;

        /// <summary>
        /// The instruments response cache.
        /// </summary>
        private InstrumentLookupAggregator instrumentsResponseCache;

        /// <summary>
        /// The pending items.
        /// </summary>
        private List<SyntheticInstrument> pendingInstruments;

        /// <summary>
        /// The enabled flag.
        /// </summary>
        private bool isEnabled;

        #endregion

        /// <summary>
        /// Plain storage for records waiting for Load; setting it registers nothing until Load
        /// passes it to ActiveInstruments.
        /// </summary>
        public List<SyntheticInstrument> PendingInstruments
        {
            get
            {
                return this.pendingInstruments;
            }

            set
            {
                this.pendingInstruments = value;
            }
        }

        /// <summary>
        /// Backed by the isEnabled field, which Load sets for the length of its work.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
            }
        }

        /// <summary>
        /// Each get builds fresh records from the current entries, so changing the returned list or
        /// its items does not touch the registry; a set only adds or overwrites and never removes
        /// entries missing from the value.
        /// </summary>
        public List<SyntheticInstrument> ActiveInstruments
        {
            get
            {
                var ibcl = new List<SyntheticInstrument>();

                foreach (var portfolio in this.instruments.Values)
                {
                    // The skip flag is the only filter; every other entry yields one record with
                    // one symbol per leg, in leg order.
                    if (portfolio.SkipSymbolRegistration == false)
                    {
                        SyntheticInstrument ibc = new SyntheticInstrument();

                        ibc.Name = portfolio.FullName;
                        ibc.Operation = portfolio.Mode;
                        ibc.Summand = portfolio.Offset;
                        ibc.Multiplier = portfolio.Scale;
                        ibc.DestinationPanel = portfolio.DestinationPanelValueProperty;

                        for (int i = 0; i < portfolio.Instruments.Count; i++)
                        {
                            SyntheticSymbol mlib = new SyntheticSymbol();
                            mlib.Instrument = portfolio.Instruments[i];
                            // Each leg's weight is read back from the portfolio per leg
                            // instrument, not from the leg list itself.
                            mlib.Weight = portfolio.GetWeight(portfolio.Instruments[i]);
                            ibc.Symbols.Add(mlib);
                        }

                        ibcl.Add(ibc);
                    }
                }

                return ibcl;
            }

            set
            {
                var ibcl = value;
                
                // A null value is ignored and leaves the registry unchanged; an empty list also
                // changes nothing.
                if(ibcl == null)
                {
                    return;
                }

                foreach (SyntheticInstrument ibc in ibcl)
                {
                    // Only the name, destination panel and legs are copied onto the new instrument
                    // here.
                    global::Trading.Orders.PortfolioInstrument instrument = new global::Trading.Orders.PortfolioInstrument(this.multiDataCache, ibc.Name);
                    instrument.DestinationPanelValueProperty = ibc.DestinationPanel;
                    
                    foreach (SyntheticSymbol leg in ibc.Symbols)
                    {
                        instrument.TryAddInstrument(leg.Instrument, leg.Weight);
                    }

                    // Register stores the instrument under its name, replacing any entry with that
                    // name, and raises InstrumentAdded.
                    this.Register(instrument);
                }
            }
        }

        public List<string> InstrumentNames
        {
            get
            {
                // Returns a copy of the keys, so callers may change it without affecting the
                // dictionary.
                return new List<string>(this.instruments.Keys);
            }
        }

        public global::Trading.Orders.PortfolioInstrument CreateInstrument(bool isHidden = false)
        {
            // This copy of the current names is the set the free suffix is searched against.
            var mailingList = InstrumentNames;

            string creatingName = "SYNTHETIC";
            if (isHidden)
            {
                creatingName += "_HIDDEN";
            }

            // The suffix is the lowest number not yet used with this prefix, so gaps are reused:
            // with SYNTHETIC0 and SYNTHETIC2 present the new name is SYNTHETIC1, and hidden names
            // start from SYNTHETIC_HIDDEN0.
            int i = 0;
            while (mailingList.Contains(creatingName + i.ToString()))
            {
                i++;
            }

            var instrument = new global::Trading.Orders.PortfolioInstrument(this.multiDataCache, creatingName + i.ToString());
            // Hidden instruments are kept out of the ActiveInstruments snapshot and so are not saved.
            instrument.SkipSymbolRegistration = isHidden;
            // Create is called before Register, so InstrumentAdded listeners receive the
            // instrument after it has been set up.
            instrument.Create();
            this.Register(instrument);

            return instrument;
        }

        public global::Trading.Orders.PortfolioInstrument FindByDescription(InstrumentDescription instrDescr)
        {
            if (instrDescr == null)
            {
                return null;
            }

            // Only the name is used; unlike Contains, the instrument type is not checked.
            return this.FindInstrument(instrDescr.InstrumentName);
        }

        public global::Trading.Orders.PortfolioInstrument FindInstrument(string instrumentName)
        {
            if(this.instruments.ContainsKey(instrumentName) == false)
            {
                return null;
            }

            return this.instruments[instrumentName];
        }

        public bool Contains(InstrumentDescription instrDescr)
        {
            if (instrDescr == null)
            {
                return false;
            }

            // Descriptions of any type other than PORTFOLIO are rejected even if an entry with the
            // same name exists.
            if (instrDescr.InstrumentType != InstrumentTypeEnum.PORTFOLIO)
            {
                return false;
            }

            return this.instruments.ContainsKey(instrDescr.InstrumentName);
        }

        public bool ContainsId(string tradableId)
        {
            return this.instruments.ContainsKey(tradableId);
        }

        /// <summary>
        /// Inserts or overwrites the entry keyed by DisplayName and subscribes to its symbol
        /// changes once, however often the instance registers.
        /// </summary>
        public void Register(global::Trading.Orders.PortfolioInstrument instr)
        {
            // An existing entry under the same name is overwritten; InstrumentAdded is raised
            // whether the key is new or not.
            this.instruments[instr.DisplayName] = instr;

            if (this.InstrumentAdded != null && instr != null)
            {
                this.InstrumentAdded(instr?.InstrumentDescription);
            }

            if (instr != null)
            {
                instr.SymbolsChangedEvent -= this.OnSymbolsChanged;
                instr.SymbolsChangedEvent += this.OnSymbolsChanged;
            }
        }

        /// <summary>
        /// Relays the instrument's own symbol-change notice to InstrumentUpdated with the
        /// description the instrument passed.
        /// </summary>
        private void OnSymbolsChanged(InstrumentDescription instrDescr)
        {
            this.InstrumentUpdated?.Invoke(instrDescr);
        }

        public void Unregister(global::Trading.Orders.PortfolioInstrument instr)
        {
            // Removal, the InstrumentRemoved event and detaching the handler all happen before
            // Dispose, so listeners still get a live instrument.
            if (this.instruments.ContainsKey(instr.DisplayName))
            {
                this.instruments.Remove(instr.DisplayName);
            }

            if (this.InstrumentRemoved != null && instr != null)
            {
                this.InstrumentRemoved(instr?.InstrumentDescription);
            }

            if (instr != null)
            {
                instr.SymbolsChangedEvent -= this.OnSymbolsChanged;
            }

            // The manager disposes the instance itself, so a caller hands over ownership when
            // unregistering.
            instr.Dispose();
        }

        public List<global::Trading.Orders.PortfolioInstrument> Instruments
        {
            get
            {
                // A copy of the values; the list is new but the instances in it are the registered
                // ones.
                return new List<global::Trading.Orders.PortfolioInstrument>(this.instruments.Values);
            }
        }
    }
}
