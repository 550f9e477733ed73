using System;

namespace SymbolOptions
{
    /// <summary>
    /// Partial is Fast | Deferred (1 + 2 = 3) and All is every single flag (1 + 2 + 4 = 7); keep
    /// them in step if a flag is added.
    /// </summary>
    [Flags]
    public enum SymbolOptions2
    {
        None = 0,
        Fast = 1,
        Deferred = 2,
        Verbose = 4,
        Partial = 3,
        All = 7,
        // The kinds of instruments a lookup lists: other instruments, options, forwards, and the
        // user's portfolio (synthetic) instruments.
        Other = Fast,
        Options = Deferred,
        Forwards = Verbose,
        Portfolio = 8,
        // Spot FX instruments: a kind of its own outside All (like Portfolio); the symbol lookup
        // clears it while analytics run.
        SpotFx = 16,
        // The instruments of the user's watchlists: a kind of its own outside All too (the watchlist's
        // instrument details panel adds it).
        Watchlist = 32,
        // The instrument details panel's venue kinds: an exchange venue against RFQ-only instruments, and
        // exchange venues only; kinds of their own outside All.
        ExchVenueVersusOnlyRFQ = 64,
        OnlyExchanceVenue = 128,
        // The watchlist lookup's default kind: the other (non-option, non-forward) instruments, shares among them.
        STOCK = Other
    }
}
