using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace App.DataSource
{
    /// <summary>
    /// The user's own multi-leg (portfolio) instruments, kept by display name beside the
    /// connections' instruments: created, renamed and dropped here, saved and restored as
    /// SyntheticInstrument snapshots, with events when one is added, removed, renamed or changes
    /// its legs.
    /// </summary>
    public class InstrumentLocalStore : IInstrumentRegistry
    {
        /// <summary>
        /// Characters a portfolio instrument's name may not hold.
        /// </summary>
        private static readonly char[] ForbiddenNameChars = new char[] { ',', ':', ';', '$', '(', ')', '%', '.', '/', '\'', '*', '|' };

        private readonly Dictionary<string, MultiInstrument> instruments = new Dictionary<string, MultiInstrument>();

        private readonly TradingDataManager dataManager;

        private readonly InstrumentLookupAggregator lookup;

        public event Action<InstrumentDescription> InstrumentAdded;

        public event Action<InstrumentDescription> InstrumentRemoved;

        /// <summary>
        /// The old description first, then the new one.
        /// </summary>
        public event Action<InstrumentDescription, InstrumentDescription> InstrumentReplaced;

        public event Action<InstrumentDescription> InstrumentUpdated;

        public event Action RegistryChanged;

        public InstrumentLocalStore(TradingDataManager dataManager, InstrumentLookupAggregator lookup)
        {
            this.dataManager = dataManager;
            this.lookup = lookup;
        }

        public bool IsLoaded { get; set; }

        /// <summary>
        /// Snapshots waiting to be registered by the next Load.
        /// </summary>
        public List<SyntheticInstrument> PendingInstruments { get; set; }

        /// <summary>
        /// Snapshots of the registered instruments (hidden ones are not saved); setting it builds
        /// and registers an instrument for each snapshot.
        /// </summary>
        public List<SyntheticInstrument> ActiveInstruments
        {
            get
            {
                var list = new List<SyntheticInstrument>();
                foreach (MultiInstrument portfolio in this.Instruments)
                {
                    if (portfolio.SkipSymbolRegistration)
                    {
                        continue;
                    }
                    var snapshot = new SyntheticInstrument();
                    snapshot.Name = portfolio.FullName;
                    snapshot.Operation = portfolio.Mode;
                    snapshot.Summand = portfolio.Offset;
                    snapshot.Multiplier = portfolio.Scale;
                    snapshot.DestinationPanel = portfolio.DestinationPanelValueProperty;
                    foreach (InstrumentDescription leg in portfolio.Instruments)
                    {
                        snapshot.Symbols.Add(new SyntheticSymbol { Instrument = leg, Weight = portfolio.GetWeight(leg) });
                    }
                    list.Add(snapshot);
                }
                return list;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                foreach (SyntheticInstrument snapshot in value)
                {
                    var instrument = new MultiInstrument(this.dataManager, snapshot.Name);
                    instrument.DestinationPanelValueProperty = snapshot.DestinationPanel;
                    foreach (SyntheticSymbol leg in snapshot.Symbols)
                    {
                        instrument.TryAddInstrument(leg.Instrument, leg.Weight);
                    }
                    this.Register(instrument);
                }
            }
        }

        /// <summary>
        /// Registers the pending snapshots.
        /// </summary>
        public void Load()
        {
            this.IsLoaded = true;
            if (this.PendingInstruments != null)
            {
                this.ActiveInstruments = this.PendingInstruments;
                this.PendingInstruments = null;
            }
            this.RegistryChanged?.Invoke();
        }

        /// <summary>
        /// Tells the listeners that keep the snapshots (the workspace) to take them anew.
        /// </summary>
        public void Save()
        {
            this.RegistryChanged?.Invoke();
        }

        public List<MultiInstrument> Instruments
        {
            get
            {
                lock (this.instruments)
                {
                    return new List<MultiInstrument>(this.instruments.Values);
                }
            }
        }

        public MultiInstrument CreatePortfolio(bool isHidden) { return this.CreateInstrument(isHidden); }

        public MultiInstrument FindInstrument(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (this.instruments)
            {
                return this.instruments.TryGetValue(name, out MultiInstrument instrument) ? instrument : null;
            }
        }

        public MultiInstrument FindByDescription(InstrumentDescription name)
        {
            return name == null ? null : this.FindInstrument(name.InstrumentName);
        }

        /// <summary>
        /// Only portfolio descriptions match, even when a name is also another instrument's.
        /// </summary>
        public bool Contains(InstrumentDescription name)
        {
            return name != null && name.InstrumentType == InstrumentTypeEnum.PORTFOLIO && this.ContainsId(name.InstrumentName);
        }

        public bool ContainsId(string tradableId)
        {
            lock (this.instruments)
            {
                return tradableId != null && this.instruments.ContainsKey(tradableId);
            }
        }

        /// <summary>
        /// Stores the instrument under its name (replacing one of the same name).
        /// </summary>
        public void Register(MultiInstrument instr)
        {
            if (instr == null)
            {
                return;
            }
            lock (this.instruments)
            {
                this.instruments[instr.DisplayName] = instr;
            }
            instr.SymbolsChangedEvent -= this.OnSymbolsChanged;
            instr.SymbolsChangedEvent += this.OnSymbolsChanged;
            this.InstrumentAdded?.Invoke(instr.InstrumentDescription);
        }

        public void Unregister(MultiInstrument instr)
        {
            if (instr == null)
            {
                return;
            }
            lock (this.instruments)
            {
                this.instruments.Remove(instr.DisplayName);
            }
            instr.SymbolsChangedEvent -= this.OnSymbolsChanged;
            this.InstrumentRemoved?.Invoke(instr.InstrumentDescription);
            instr.Dispose();
        }

        private void OnSymbolsChanged(InstrumentDescription instrDescr)
        {
            this.InstrumentUpdated?.Invoke(instrDescr);
        }

        /// <summary>
        /// A new instrument named SYNTHETIC (SYNTHETIC_HIDDEN for a hidden one) with the first free
        /// number, registered.
        /// </summary>
        public MultiInstrument CreateInstrument(bool isHidden = false)
        {
            string prefix = isHidden ? "SYNTHETIC_HIDDEN" : "SYNTHETIC";
            int i = 0;
            while (this.ContainsId(prefix + i))
            {
                i++;
            }
            var instrument = new MultiInstrument(this.dataManager, prefix + i);
            instrument.SkipSymbolRegistration = isHidden;
            instrument.Create();
            this.Register(instrument);
            return instrument;
        }

        /// <summary>
        /// Renames the instrument; the text of the reason when the name is taken or holds a
        /// forbidden character, else an empty string.
        /// </summary>
        public async Task<string> RenameInstrument(MultiInstrument mlt, string newName)
        {
            if (string.IsNullOrEmpty(newName) || mlt == null || mlt.DisplayName == newName)
            {
                return string.Empty;
            }
            InstrumentDescription oldDescription = mlt.InstrumentDescription;
            IInstrument existing = await this.lookup.GetInstrumentAsync(oldDescription.ChangeName(newName));
            if (existing != null || this.ContainsId(newName))
            {
                return Charting.Localization2.Translate("panel.PortfolioInstruments.NameIsUsed");
            }
            if (newName.IndexOfAny(ForbiddenNameChars) != -1)
            {
                var symbols = new StringBuilder();
                foreach (char c in ForbiddenNameChars)
                {
                    symbols.Append("'" + c + "', ");
                }
                return Charting.Localization2.Translate("panel.PortfolioInstruments.ForbiddenSymbols") + symbols.ToString().TrimEnd(' ', ',');
            }
            if (newName.Trim() == string.Empty)
            {
                return string.Empty;
            }
            string oldName = mlt.DisplayName;
            lock (this.instruments)
            {
                this.instruments[newName] = mlt;
                this.instruments.Remove(oldName);
            }
            mlt.Rename(newName);
            this.InstrumentReplaced?.Invoke(oldDescription, mlt.InstrumentDescription);
            return string.Empty;
        }
    }
}
