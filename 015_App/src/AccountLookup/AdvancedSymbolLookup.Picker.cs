using LorbeVik.Cache.Instruments;
using SymbolOptions;

namespace AccountLookup
{
    /// <summary>
    /// The lookup as a grid cell's instrument editor (the cell editors call it InstrumentPicker): made over the
    /// cell's instrument source (its excluded kinds and its selection), it reports Enter as KeyInputSubmited,
    /// Escape as Escaped and a drop-down closed without an instrument as Cancelled; CurrentInstrument is the
    /// instrument chosen. The picker options (show the name, embedded in a cell) need nothing more here: the
    /// lookup always shows the instrument's name and the grid sizes an embedded editor.
    /// </summary>
    public partial class AdvancedSymbolLookup
    {
        public AdvancedSymbolLookup(Actions.InstrumentSelector selector, object owner, GridCellEditors.InstrumentPickerOptions options)
            : this(new InstrumentDataProvider())
        {
            PickerOptions = options;
            if (selector != null)
            {
                if (selector.ExcludedTypes != null && selector.ExcludedTypes.Count > 0)
                {
                    System.Collections.Generic.HashSet<InstrumentTypeEnum> excluded = selector.ExcludedTypes;
                    DataProvider.ExcludeFilter = instrument => instrument != null && excluded.Contains(instrument.InstrType);
                }
                if (selector.SelectedInstrument != null)
                {
                    SelectInstrument((object)selector.SelectedInstrument);
                }
            }
            EnterKeyPressed += sender => KeyInputSubmited?.Invoke(this);
            EscapePressed += sender => Escaped?.Invoke(this);
            Closed += sender =>
            {
                if (SelectedInstrument == null)
                    Cancelled?.Invoke(this);
            };
        }

        public GridCellEditors.InstrumentPickerOptions PickerOptions { get; private set; }

        public event GridCellEditors.ObjectEventHandler KeyInputSubmited;

        public event GridCellEditors.ObjectEventHandler Escaped;

        public event GridCellEditors.ObjectEventHandler Cancelled;

        /// <summary>
        /// Lists the kinds of the cell: every kind, the portfolio instruments too with combo strategies; options only
        /// beside stocks (a stock lookup also offers options).
        /// </summary>
        public void ShowCurrentComboInstrument(Actions.InstrumentTypeFlags types)
        {
            DataProvider.InstrumentTypeMask = types.HasFlag(Actions.InstrumentTypeFlags.COMBO_STRATEGY) ? SymbolOptions2.All | SymbolOptions2.Portfolio : SymbolOptions2.All;
            DataProvider.HideOptions = !types.HasFlag(Actions.InstrumentTypeFlags.Stock);
        }

        /// <summary>Shows (selects) the described instrument; none clears the text.</summary>
        public void UpdateText(InstrumentDescription description)
        {
            if (description == null)
            {
                Text = string.Empty;
                return;
            }
            SelectInstrument(description);
        }
    }
}
