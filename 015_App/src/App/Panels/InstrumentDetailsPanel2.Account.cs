using Account = com.TalnoNor.Trading.cache.Account;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        /// <summary>
        /// The session settings the panel was made with (the base keeps them): what the data provider is built
        /// with, as the account details panel builds its provider with the same settings.
        /// </summary>
        private TradeHistory.SessionSettings DefInstrument => anyk;

        /// <summary>The lookup and the strip it sits in under the hashed names the watchlist's details panel hides them by
        /// (its instrument comes from the watchlist): = instrumentsLookup, headerPanel.</summary>
        protected AccountLookup.AdvancedSymbolLookup yan => instrumentsLookup;
        protected Controls2.HeaderPanel yao => headerPanel;
    }
}
