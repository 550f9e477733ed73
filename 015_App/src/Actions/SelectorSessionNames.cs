namespace Actions
{
    /// <summary>
    /// What the symbol lookup's instrument source asks of the session, under the names it calls: the session's
    /// instrument provider (its instrument cache), a server parameter's text (the rule value), whether instruments
    /// arriving in the cache are taken into open lookups, and the portfolio registry whose instruments come and go;
    /// and the back-test edition switch of the shared utilities.
    /// </summary>
    public static class SelectorSessionNames
    {
        extension(Charting.UserSession session)
        {

            /// <summary>
            /// Instruments the cache adds later (option chains and other contracts loaded on demand, new portfolio
            /// instruments) are offered in open lookups: nothing in this program turns that off.
            /// </summary>
            public bool OptionChainInstrumentsLookup()
            {
                return true;
            }

            public App.DataSource.IInstrumentRegistry MarketListenerProvider()
            {
                return session.GetInstrumentCache()?.PortfolioCache;
            }
        }

        extension(com.TalnoNor.Trading.util.Utils)
        {
            /// <summary>
            /// The edition whose standard back test lists no stocks: this program is not that edition.
            /// </summary>
            public static bool StandardOEMBacktest => false;
        }
    }
}
