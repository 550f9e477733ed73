namespace AccountLookup
{
    partial class AdvancedSymbolLookup
    {
        /// <summary>
        /// In list mode without an "All" entry the instruments are picked one by one: the drop-down
        /// shows check boxes and its OK/Cancel buttons.
        /// </summary>
        public bool HideAllInstrumentsList
        {
            get { return !allowAllItem; }
        }
    }
}
