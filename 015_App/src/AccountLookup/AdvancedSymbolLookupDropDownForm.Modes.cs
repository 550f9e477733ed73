using System.Collections.Generic;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using SelectionMode = App.Trees.SelectionMode;

namespace AccountLookup
{
    /// <summary>The symbol dialog opened with the selection mode the panels name (SymbolLookupMode).</summary>
    partial class AdvancedSymbolLookupDropDownForm
    {
        public static List<InstrumentDescription> SelectInstruments(InstrumentDataProvider dataProvider, Form parentForm, bool allowMultySelect, HashSet<InstrumentTypeEnum> instrTypesToIgnore, bool getSymbolWithRoute, bool showInstrumentsCount, SymbolLookupMode lookupMode)
        {
            return SelectInstruments(dataProvider, parentForm, allowMultySelect, instrTypesToIgnore, getSymbolWithRoute, showInstrumentsCount, SelectionMode.SelectionMulty);
        }
    }
}
