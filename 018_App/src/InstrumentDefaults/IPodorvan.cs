/*
 * Holds the default trading settings, such as the lot choices, the SL/TP offsets and the triggers,
 * in one dictionary with two kinds of entry: one per instrument type, keyed by a prefix plus the
 * enum name, and one per instrument, keyed by the instrument's ToString. The constructor fills in
 * the type entries. AddInstrumentDefault clones a type entry for one instrument and fits its lots
 * to the instrument's lot step. Lookups try the instrument's key first and fall back to its type.
 * ExportJson and ImportJson move the whole dictionary to and from JSON, and an import ends by
 * normalizing the type entries. InstrumentTypeDefaults holds one entry, DefaultLot holds one lot
 * choice, and DefaultLotSets supplies the built-in lot lists.
 */
using Charting3;
using System;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Instruments;

namespace InstrumentDefaults
{
    /// <summary>
    /// На основе типа инструмента
    /// </summary>
    public class InstrumentDefaultsRegistry
    {
        /// <summary>
        /// Type entries and per-instrument entries share this single dictionary and differ only in
        /// the form of their key.
        /// </summary>
        private IDictionary<string, InstrumentTypeDefaults> items;

        /// <summary>
        /// The prefix is joined to the enum name with no separator, so the FOREX entry lives under
        /// "instrument_typeFOREX"; NormalizeTypeDefaults cuts this prefix off again to recover the
        /// type.
        /// </summary>
        private const string TypeKeyPrefix = "instrument_type";

        public HashSet<InstrumentDescription> InstrumentDescriptions
        {
            get
            {
                // A new set is built on each read from every entry whose InstrumentDescription is
                // not null. Entries made by the constructor carry no description, so in practice
                // this lists the instruments that have their own entry.
                return new HashSet<InstrumentDescription>(items.Where(val => { return val.Value.InstrumentDescription != null; }).Select(val => { return val.Value.InstrumentDescription; }));
            }
        }

        /// <summary>The entries by key (the types manager compares the old and the new settings key by key).</summary>
        public IDictionary<string, InstrumentTypeDefaults> GetItems()
        {
            // This returns the live dictionary, not a copy, so changes a caller makes to it change
            // the registry itself.
            return items;
        }

        /// <summary>
        /// Registers one entry for each of fourteen instrument types. Each gets ten lot choices,
        /// and only the first five are selected. The increment is the list's first lot, so 0.01 for
        /// FOREX and 1.0 for EQUITIES, and digits is 2, except for the two entries marked below.
        /// </summary>
        public InstrumentDefaultsRegistry()
        {
            items = new Dictionary<string, InstrumentTypeDefaults>();
            items[TypeKeyPrefix + InstrumentTypeEnum.FOREX.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.ForexLots, DefaultLotSets.ForexLots[0], 2, InstrumentTypeEnum.FOREX);
            items[TypeKeyPrefix + InstrumentTypeEnum.EQUITIES.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.EquitiesLots, DefaultLotSets.EquitiesLots[0], 2, InstrumentTypeEnum.EQUITIES);
            items[TypeKeyPrefix + InstrumentTypeEnum.FUTURES.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.FuturesLots, DefaultLotSets.FuturesLots[0], 2, InstrumentTypeEnum.FUTURES);
            items[TypeKeyPrefix + InstrumentTypeEnum.OPTIONS.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.OptionsLots, DefaultLotSets.OptionsLots[0], 2, InstrumentTypeEnum.OPTIONS);
            items[TypeKeyPrefix + InstrumentTypeEnum.PORTFOLIO.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.PortfolioLots, DefaultLotSets.PortfolioLots[0], 2, InstrumentTypeEnum.PORTFOLIO);
            items[TypeKeyPrefix + InstrumentTypeEnum.CFD_INDEX.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.CfdIndexLots, DefaultLotSets.CfdIndexLots[0], 2, InstrumentTypeEnum.CFD_INDEX);
            // Crypto alone gets 8 digits. NormalizeTypeDefaults uses the same 8 when it repairs a
            // crypto entry's digits.
            items[TypeKeyPrefix + InstrumentTypeEnum.CRYPTO_CCY.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.CryptoLots, DefaultLotSets.CryptoLots[0], 8, InstrumentTypeEnum.CRYPTO_CCY);
            // Spreadbet lots start at 1.0, but their increment is fixed at 0.01, not taken from
            // the first lot.
            items[TypeKeyPrefix + InstrumentTypeEnum.SPREADBET.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.SpreadbetLots, 0.01, 2, InstrumentTypeEnum.SPREADBET);
            items[TypeKeyPrefix + InstrumentTypeEnum.BOND.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.BondLots, DefaultLotSets.BondLots[0], 2, InstrumentTypeEnum.BOND);
            items[TypeKeyPrefix + InstrumentTypeEnum.ETF.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.EtfLots, DefaultLotSets.EtfLots[0], 2, InstrumentTypeEnum.ETF);
            items[TypeKeyPrefix + InstrumentTypeEnum.TBILL.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.TbillLots, DefaultLotSets.TbillLots[0], 2, InstrumentTypeEnum.TBILL);
            items[TypeKeyPrefix + InstrumentTypeEnum.SPOT.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.SpotLots, DefaultLotSets.SpotLots[0], 2, InstrumentTypeEnum.SPOT);
            items[TypeKeyPrefix + InstrumentTypeEnum.FORWARD.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.ForwardLots, DefaultLotSets.ForwardLots[0], 2, InstrumentTypeEnum.FORWARD);
            items[TypeKeyPrefix + InstrumentTypeEnum.CORPORATE.ToString()] = new InstrumentTypeDefaults(DefaultLotSets.CorporateLots, DefaultLotSets.CorporateLots[0], 2, InstrumentTypeEnum.CORPORATE);
        }

        /// <summary>
        /// Returns the instrument's own entry if there is one, and otherwise the entry for its
        /// type. The result is null only when neither key is registered.
        /// </summary>
        public InstrumentTypeDefaults GetItemForInstrument(IInstrument instrument)
        {
            string key = GetKey(instrument);
            InstrumentTypeDefaults item = null;
            if (!items.TryGetValue(key, out item))
            {
                // A CFD instrument falls back to the CFD_INDEX entry whatever its InstrType says.
                item = GetItemForType(instrument.IsCfd ? InstrumentTypeEnum.CFD_INDEX : instrument.InstrType);
            }

            return item;
        }

        /// <summary>
        /// The instrument's ToString is the key for its own entry, so two instruments with the same
        /// ToString share one entry.
        /// </summary>
        private static string GetKey(IInstrument instrument)
        {
            return instrument.ToString();
        }

        /// <summary>
        /// Unlike GetItemForInstrument, this looks only at the instrument's own entry and never
        /// falls back to the type, so null means no per-instrument entry.
        /// </summary>
        public InstrumentTypeDefaults FindItemForInstrument(IInstrument instrument)
        {
            string key = GetKey(instrument);
            InstrumentTypeDefaults item = null;
            items.TryGetValue(key, out item);
            return item;
        }

        /// <summary>
        /// Looks up the entry for one type. The result is null for a type the dictionary lacks.
        /// </summary>
        public InstrumentTypeDefaults GetItemForType(InstrumentTypeEnum insType)
        {
            InstrumentTypeDefaults result = null;
            items.TryGetValue(TypeKeyPrefix + insType.ToString(), out result);
            return result;
        }

        /// <summary>
        /// Removes only the per-instrument entry. Its type entry stays, so later lookups fall back
        /// to it, and removing an instrument with no entry of its own does nothing.
        /// </summary>
        public void RemoveInstrument(IInstrument instrument)
        {
            string key = GetKey(instrument);
            items.Remove(key);
        }

        /// <summary>
        /// Creates an instrument's own entry from its type's defaults. The type is chosen with the
        /// same CFD rule as GetItemForInstrument.
        /// </summary>
        public void AddInstrumentDefault(IInstrument instrument)
        {
            string key = GetKey(instrument);
            // An existing entry is kept as it is, so settings the user already edited are not
            // reset.
            if (items.ContainsKey(key))
            {
                return;
            }
            InstrumentTypeDefaults defaultsForInsType = GetItemForType((instrument.IsCfd) ? InstrumentTypeEnum.CFD_INDEX : instrument.InstrType);
            // The type entry is cloned so that the changes below, and any later edits, affect this
            // instrument only and not every instrument of the type.
            defaultsForInsType = defaultsForInsType.DeepCopy();
            defaultsForInsType.InstrumentDescription = instrument == null ? null : instrument.InstrumentDescription;
            items[key] = defaultsForInsType;
            // This runs after the entry is stored. It changes the lot objects in place, and the
            // dictionary holds the same object, so the stored entry sees the change.
            ApplyLotSettings(instrument, defaultsForInsType);

        }

        /// <summary>
        /// Update Increment and Digits for instrument.
        /// </summary>
        public static void ApplyLotSettings(IInstrument forInstrument, InstrumentTypeDefaults insDefItem)
        {
            // With no instrument, the lots keep the increment and digits they were created with.
            if (forInstrument == null)
            {
                return;
            }
            // Digits are counted on the decimal form of the lot step, as returned by
            // Utils.CountDecimals.
            double lotStep = (double)forInstrument.LotStep;
            int digits = com.TalnoNor.Trading.util.Utils.CountDecimals((decimal)lotStep, 20);
            foreach (DefaultLot insDefLotItem in insDefItem.DefaultLots)
            {
                // A lot step of zero or less leaves each lot's existing increment in place.
                if (lotStep > 0)
                {
                    insDefLotItem.Increment = lotStep;
                }

                // Digits are overwritten whatever the lot step, even when the increment was kept.
                insDefLotItem.Digits = digits;
            }
        }

        /// <summary>
        /// Both type entries and per-instrument entries are written out, each under its dictionary
        /// key.
        /// </summary>
        public string ExportJson()
        {
            return Core.Json.JsonHelper.Serialize(items);
        }

        /// <summary>
        /// A null or empty source leaves the registry as it is.
        /// </summary>
        public void ImportJson(string src)
        {
            if (string.IsNullOrEmpty(src))
            {
                return;
            }
            // A result of null from the deserializer also leaves the registry untouched.
            IDictionary<string, InstrumentTypeDefaults> imported = Core.Json.JsonHelper.DeserializeOrFallback<IDictionary<string, InstrumentTypeDefaults>>(src);
            if (imported != null)
            {
                foreach (KeyValuePair<string, InstrumentTypeDefaults> current in imported)
                {
                    // Entries without a lot list are skipped.
                    if (current.Value.DefaultLots != null)
                    {
                        // An entry is taken only if its key already exists, such as a built-in
                        // type key, or if it names an instrument. Unknown keys without a
                        // description are dropped. An accepted entry replaces the whole current
                        // value, not single fields.
                        if (items.ContainsKey(current.Key) || current.Value.InstrumentDescription != null)
                        {
                            items[current.Key] = current.Value;
                        }
                    }
                }

                // Normalizing runs after the loop, so imported type entries get their type and
                // digits repaired before anyone reads them.
                NormalizeTypeDefaults();
            }
        }

        /// <summary>
        /// For each key that has the type prefix and whose rest parses as an InstrumentTypeEnum,
        /// sets the entry's InstrumentType from the key and fills in missing lot digits. Keys
        /// without the prefix are left alone.
        /// </summary>
        private void NormalizeTypeDefaults()
        {
            if (items == null)
            {
                return;
            }
            foreach (var keyValuePair in items)
            {
                if (keyValuePair.Key.StartsWith(TypeKeyPrefix))
                {
                    // The key's rest must match an enum name. For "instrument_typeCRYPTO_CCY" the
                    // rest is "CRYPTO_CCY", which sets the type to CRYPTO_CCY.
                    if (Enum.TryParse(
                        keyValuePair.Key.Substring(TypeKeyPrefix.Length),
                        out InstrumentTypeEnum defInsType))
                    {
                        // This matches the constructor: 8 digits for crypto and 2 for every other
                        // type.
                        int defDigit =
                            defInsType == InstrumentTypeEnum.CRYPTO_CCY ? 8 : 2;
                        
                        // The key decides the type, so an imported entry that carries a different
                        // InstrumentType is corrected here.
                        keyValuePair.Value.InstrumentType = defInsType;
                        foreach (DefaultLot lotDef in keyValuePair.Value.DefaultLots)
                        {
                            // Only digits of zero or less are replaced. A crypto lot imported with
                            // Digits 0 becomes 8, while one with Digits 4 keeps 4.
                            if (lotDef.Digits <= 0)
                            {
                                lotDef.Digits = defDigit;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The new registry starts with the built-in type entries from its constructor. Every entry
        /// of this registry is then deep-copied over it, replacing or adding keys, so edits to the
        /// copy do not reach this registry's entries.
        /// </summary>
        public InstrumentDefaultsRegistry Copy()
        {
            InstrumentDefaultsRegistry logicInsDef = new InstrumentDefaultsRegistry();
            foreach (var d in items)
            {
                logicInsDef.items[d.Key] = d.Value.DeepCopy();
            }
            return logicInsDef;
        }
    }


    /// <summary>
    /// Параметры объема/инкремента инструмента
    /// </summary>
    public class InstrumentTypeDefaults
    {
        /// <summary>
        /// One entry's settings. InstrumentDescription is null for entries made by the constructor
        /// and set for entries made by AddInstrumentDefault.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("InstrumentDescription")]
        public InstrumentDescription InstrumentDescription;

        [Newtonsoft.Json.JsonProperty("InstrumentType")]
        public InstrumentTypeEnum InstrumentType;

        private decimal slDefaultOffsetTicks;

        private decimal tpDefaultOffsetTicks;

        private int userQuantityCoef;

        private int priceIncrementTicks;

        private List<DefaultLot> defaultLots;

        private com.TalnoNor.Trading.commons.SLTPTriggerParameters sltpTriggerParameters;

        /// <summary>
        /// The tick offsets are written to JSON under names ending in "Decimal".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SLDefaultOffsetTicksDecimal")]
        public decimal SlDefaultOffsetTicks
        {
            get
            {
                return this.slDefaultOffsetTicks;
            }
            set
            {
                this.slDefaultOffsetTicks = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("TPDefaultOffsetTicksDecimal")]
        public decimal TpDefaultOffsetTicks
        {
            get
            {
                return this.tpDefaultOffsetTicks;
            }
            set
            {
                this.tpDefaultOffsetTicks = value;
            }
        }

        /// <summary>
        /// The SL / TP default offsets in percent of the price, which the types screen edits beside the tick
        /// offsets and the SL/TP control takes in its percent mode.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SLDefaultOffsetPercentDecimal")]
        public decimal SlDefaultOffsetPercent { get; set; }

        /// <summary>
        /// Like the SL percent, this defaults to 1 in the parameterless constructor.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("TPDefaultOffsetPercentDecimal")]
        public decimal TpDefaultOffsetPercent { get; set; }

        /// <summary>
        /// Starts at 1 in the parameterless constructor, and DeepCopy carries it over.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("UserQuantityCoef")]
        public int UserQuantityCoef
        {
            get
            {
                return this.userQuantityCoef;
            }
            set
            {
                this.userQuantityCoef = value;
            }
        }

        /// <summary>
        /// Starts at 1 in the parameterless constructor.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("PriceIncrementTicks")]
        public int PriceIncrementTicks
        {
            get
            {
                return this.priceIncrementTicks;
            }
            set
            {
                this.priceIncrementTicks = value;
            }
        }

        /// <summary>
        /// Объем и инкребмент
        /// </summary>
        [Newtonsoft.Json.JsonProperty("DefaultLots")]
        public List<DefaultLot> DefaultLots
        {
            get
            {
                return this.defaultLots;
            }
            set
            {
                this.defaultLots = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("SLTPTriggerParameters")]
        public com.TalnoNor.Trading.commons.SLTPTriggerParameters SltpTriggerParameters
        {
            get
            {
                return this.sltpTriggerParameters;
            }
            set
            {
                this.sltpTriggerParameters = value;
            }
        }

        /// <summary>
        /// The types manager's names for the entry's settings: SL/TP default offsets in ticks, the user's
        /// quantity coefficient, the price increment in ticks, the default lots, the SL/TP triggers and the
        /// instrument the entry is for (InstrumentDescription; null for a per-type entry).
        /// </summary>
        public decimal GetSLOffset() { return SlDefaultOffsetTicks; }
        public void SetSLOffset(decimal value) { SlDefaultOffsetTicks = value; }
        public decimal GetTPOffset() { return TpDefaultOffsetTicks; }
        public void SetTPOffset(decimal value) { TpDefaultOffsetTicks = value; }
        public int GetQuantityCoefficient() { return UserQuantityCoef; }
        public void SetQuantityCoefficient(int value) { UserQuantityCoef = value; }
        public int GetPriceIncrement() { return PriceIncrementTicks; }
        public void SetPriceIncrement(int value) { PriceIncrementTicks = value; }
        public List<DefaultLot> GetDefaultLots() { return DefaultLots; }
        public com.TalnoNor.Trading.commons.SLTPTriggerParameters GetTriggers() { return SltpTriggerParameters; }
        public decimal GetSLPercent() { return SlDefaultOffsetPercent; }
        public void SetSLPercent(decimal value) { SlDefaultOffsetPercent = value; }
        public decimal GetTPPercent() { return TpDefaultOffsetPercent; }
        public void SetTPPercent(decimal value) { TpDefaultOffsetPercent = value; }
        // The SL/TP control's names of the same values.
        public decimal GetSlPercent() { return SlDefaultOffsetPercent; }
        /// <summary>
        /// These return the same backing values as the Get methods above and keep no state of their
        /// own.
        /// </summary>
        public decimal GetTpPercent() { return TpDefaultOffsetPercent; }
        public decimal GetSlTicks() { return SlDefaultOffsetTicks; }
        public decimal GetTpTicks() { return TpDefaultOffsetTicks; }
        public com.TalnoNor.Trading.commons.SLTPTriggerParameters GetTriggerParameters() { return SltpTriggerParameters; }

        /// <summary>
        /// An alias for InstrumentDescription. JsonIgnore keeps the value from being written to
        /// JSON a second time under this name.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public InstrumentDescription Instrument
        {
            get { return InstrumentDescription; }
            set { InstrumentDescription = value; }
        }

        /// <summary>
        /// Every numeric default starts at 1. The lot list starts empty and new trigger parameters
        /// are created, so neither is null after construction.
        /// </summary>
        public InstrumentTypeDefaults()
        {
            DefaultLots = new List<DefaultLot>();

            SlDefaultOffsetTicks = 1;
            TpDefaultOffsetTicks = 1;
            SlDefaultOffsetPercent = 1;
            TpDefaultOffsetPercent = 1;
            UserQuantityCoef = 1;
            PriceIncrementTicks = 1;

            SltpTriggerParameters = new com.TalnoNor.Trading.commons.SLTPTriggerParameters();
        }

        /// <summary>
        /// One DefaultLot is built per value in defaultLots, each with the same increment and
        /// digits, and the first five (indices 0 to 4) are marked selected. For a ten-value list,
        /// five are selected and five are not.
        /// </summary>
        public InstrumentTypeDefaults(System.Collections.Immutable.ImmutableArray<double> defaultLots, double increment, int digits, InstrumentTypeEnum type)
            : this()
        {
            for (int i = 0; i < defaultLots.Length; i++)
            {
                DefaultLots.Add(new DefaultLot(i < 5, defaultLots[i], increment, digits));
            }
            InstrumentType = type;
        }

        /// <summary>
        /// Copies the scalar settings and rebuilds the lot list, so the copy's lots can be edited
        /// without touching this entry's.
        /// </summary>
        public InstrumentTypeDefaults DeepCopy()
        {
            InstrumentTypeDefaults newInstrumentDefinition = new InstrumentTypeDefaults();
            newInstrumentDefinition.SlDefaultOffsetTicks = this.SlDefaultOffsetTicks;
            newInstrumentDefinition.TpDefaultOffsetTicks = this.TpDefaultOffsetTicks;
            newInstrumentDefinition.SlDefaultOffsetPercent = this.SlDefaultOffsetPercent;
            newInstrumentDefinition.TpDefaultOffsetPercent = this.TpDefaultOffsetPercent;
            newInstrumentDefinition.UserQuantityCoef = this.UserQuantityCoef;
            newInstrumentDefinition.PriceIncrementTicks = this.PriceIncrementTicks;

            // The description is assigned directly rather than rebuilt.
            newInstrumentDefinition.InstrumentDescription = this.InstrumentDescription;
            newInstrumentDefinition.InstrumentType = this.InstrumentType;

            // Each lot is recreated from its four values, so the two entries share no DefaultLot
            // objects.
            List<DefaultLot> newLots = new List<DefaultLot>();

            foreach (DefaultLot lot in DefaultLots)
            {
                newLots.Add(new DefaultLot(lot.Selected, lot.Lots, lot.Increment, lot.Digits));
            }
            newInstrumentDefinition.DefaultLots = newLots;
            // Only these four trigger values are carried over, into the new parameters object the
            // parameterless constructor created.
            newInstrumentDefinition.SltpTriggerParameters.BuySLTriggerNew = SltpTriggerParameters.BuySLTriggerNew;
            newInstrumentDefinition.SltpTriggerParameters.SellSLTriggerNew = SltpTriggerParameters.SellSLTriggerNew;

            newInstrumentDefinition.SltpTriggerParameters.BuyTPTriggerNew = SltpTriggerParameters.BuyTPTriggerNew;
            newInstrumentDefinition.SltpTriggerParameters.SellTPTriggerNew = SltpTriggerParameters.SellTPTriggerNew;
            return newInstrumentDefinition;
        }
    }

    /// <summary>
    /// Available lot settings
    /// </summary>
    public class DefaultLot
    {
        /// <summary>
        /// One lot choice: whether it is selected, the lot size, the step by which it changes and
        /// the number of decimal places.
        /// </summary>
        private bool selected;

        private double lots;

        private double increment;

        private int digits;

        /// <summary>
        /// Set for the first five lots of each built-in list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Selected")]
        public bool Selected {
            get {
                return this.selected;
            }
            set {
                this.selected = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("Lots")]
        public double Lots {
            get {
                return this.lots;
            }
            set {
                this.lots = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("Increment")]
        public double Increment {
            get {
                return this.increment;
            }
            set {
                this.increment = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("Digits")]
        public int Digits {
            get {
                return this.digits;
            }
            set {
                this.digits = value;
            }
        }

        /// <summary>
        /// A parameterless constructor, which Newtonsoft uses when it rebuilds lots from JSON.
        /// </summary>
        public DefaultLot()
        {
        }

        /// <summary>
        /// Used by InstrumentTypeDefaults and its DeepCopy to build lots from their four values.
        /// </summary>
        public DefaultLot(bool selected, double lots, double increment, int digits)
        {
            Selected = selected;
            Lots = lots;
            Increment = increment;
            Digits = digits;
        }

        // The names the instrument types screen's lot table reads and writes the entry by.
        public double GetLot() => Lots;

        /// <summary>
        /// GetLot, SetLot and GetDefaultLots all read or write the same Lots value, and SetChecked
        /// and GetEnabled both use Selected.
        /// </summary>
        public void SetLot(double lots) => Lots = lots;

        public void SetChecked(bool selected) => Selected = selected;

        public bool GetEnabled() => Selected;

        public double GetDefaultLots() => Lots;

        /// <summary>The smallest change of the lot value: its increment.</summary>
        public decimal GetMinLot() => (decimal)Increment;
    }

    /// <summary>
    /// Defaults
    /// </summary>
    public static class DefaultLotSets
    {
        /// <summary>
        /// The constructor uses each list's first element as the increment, so every list must have
        /// at least one element. Forex, crypto and CFD index lists run from 0.01 to 0.1 in steps of
        /// 0.01.
        /// </summary>
        public static readonly System.Collections.Immutable.ImmutableArray<double> ForexLots = System.Collections.Immutable.ImmutableArray.Create(0.01, 0.02, 0.03, 0.04, 0.05, 0.06, 0.07, 0.08, 0.09, 0.1);
        public static readonly System.Collections.Immutable.ImmutableArray<double> CryptoLots = System.Collections.Immutable.ImmutableArray.Create(0.01, 0.02, 0.03, 0.04, 0.05, 0.06, 0.07, 0.08, 0.09, 0.1);
        public static readonly System.Collections.Immutable.ImmutableArray<double> CfdIndexLots = System.Collections.Immutable.ImmutableArray.Create(0.01, 0.02, 0.03, 0.04, 0.05, 0.06, 0.07, 0.08, 0.09, 0.1);
        /// <summary>
        /// The lists from here on all run from 1.0 to 10.0 in whole steps. Being immutable, the
        /// shared arrays cannot be altered by the entries built from them.
        /// </summary>
        public static readonly System.Collections.Immutable.ImmutableArray<double> EquitiesLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> FuturesLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> OptionsLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> PortfolioLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> SpreadbetLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> BondLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> EtfLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> TbillLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> SpotLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> ForwardLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
        public static readonly System.Collections.Immutable.ImmutableArray<double> CorporateLots = System.Collections.Immutable.ImmutableArray.Create(1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0);
    }
}
