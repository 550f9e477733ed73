namespace AccountLookup
{
    partial class AdvancedSymbolLookup
    {
        /// <summary>
        /// The lookup's drop-down is a picker rather than a list: check boxes (in list mode), OK/Cancel buttons and a
        /// taskbar entry. No lookup of the program turns it on: the symbol box's drop-down lists its rows alone.
        /// </summary>
        public bool HideAllInstrumentsList { get; set; }
    }
}
