namespace OrderEntry2
{
    /// <summary>
    /// The manager control's parts under the names its panel (App/Panels/MamManagerPanel.cs)
    /// reads them by.
    /// </summary>
    public partial class MamManagerControl
    {
        /// <summary>The control's main grid: the group's accounts table (the panel takes it as its table).</summary>
        public QuickTableControls.QuickTable Grid => accountTable;

        /// <summary>
        /// The control's symbol selector: its order entry, whose symbol lookup picks the instrument the groups are
        /// traded in (SymbolSelected) and whose SelectedSymbol the panel links out; null once the control is torn
        /// down.
        /// </summary>
        public global::OrderEntry.MamOrderEntryPanel SymbolSelector => orderEntry;
    }
    }
