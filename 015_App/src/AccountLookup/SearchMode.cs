namespace AccountLookup
{
    /// <summary>
    /// How the symbol lookup offers its exchange and instrument-type filters, as the server's
    /// FUNCTION_INSTRUMENT_LOOKUP_*_SEARCH_MODE properties give it (an integer): not at all, as a menu
    /// with one choice, or as a menu of check boxes (the default).
    /// </summary>
    public enum SearchMode
    {
        None = 0,
        SingleMenu = 1,
        MultiMenu = 2
    }
}
