using System.Collections.Generic;

namespace AccountLookup
{
    /// <summary>
    /// The lookup as the settings form's instrument picker (InstrumentPicker there): one instrument (Instrument)
    /// or, with MultiSelect, several (SetInstruments / Instruments); InstrumentsChanged follows SymbolChanged.
    /// </summary>
    public partial class AdvancedSymbolLookup
    {
        /// <summary>A picker for the settings form (the owner is taken and not read: the form hooks the events itself).</summary>
        public AdvancedSymbolLookup(object owner, InstrumentSelectorMode mode)
            : this(new InstrumentDataProvider())
        {
            SymbolChanged += sender => InstrumentsChanged?.Invoke(this);
        }

        public event InstrumentsChangedHandler InstrumentsChanged;

        /// <summary>The instruments picked in list mode (the lookup shows their count and names).</summary>
        public void SetInstruments(List<Trading.Orders.IInstrument> instruments)
        {
            if (DataProvider == null)
                return;
            DataProvider.SelectedInstruments = instruments != null ? new List<Trading.Orders.IInstrument>(instruments) : new List<Trading.Orders.IInstrument>();
            Invalidate();
        }
    }
}
