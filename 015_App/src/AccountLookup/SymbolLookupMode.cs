namespace AccountLookup
{
    /// <summary>
    /// How the symbol dialog (AdvancedSymbolLookupDropDownForm.SelectInstruments) lets the user pick its
    /// instruments, as the panels that open it name it: Default is the dialog's own selection mode (several
    /// instruments at once).
    /// </summary>
    public enum SymbolLookupMode
    {
        Default
    }
}
