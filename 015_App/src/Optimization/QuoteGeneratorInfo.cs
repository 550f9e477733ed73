using System;
using App.IxmevoHistory;
using QuotePack = Charting.QuoteSnapshot;

namespace Optimization
{
    internal delegate void TimeAdvanceHandler(DateTime time);

    /// <summary>
    /// The replay of a test run as the back-tester drives it: the history vendor's probe of the run's data
    /// request hands out the quotes and passes each processed one to the simulated trade server, and the
    /// run's clock tells when the server's time advances.
    /// </summary>
    internal class QuoteGeneratorInfo
    {
        private readonly QuotesProbe probe;
        private readonly EmulationClock clock;

        internal QuoteGeneratorInfo(QuotesProbe probe, EmulationClock clock)
        {
            this.probe = probe;
            this.clock = clock;
        }

        /// <summary>Called with the server's time whenever it asks for it (its order handling).</summary>
        internal TimeAdvanceHandler TimeAdvanced
        {
            set { clock.TimeRequested = value == null ? null : new Action<DateTime>(value); }
        }

        /// <summary>The next quotes of the replay; null once the data is exhausted.</summary>
        internal QuotePack NextQuotes()
        {
            return probe != null ? probe.getQuote() : null;
        }

        /// <summary>Hands the quotes to the simulated trade server (prices of its positions and orders).</summary>
        internal void ProcessQuotes(QuotePack quotes)
        {
            if (probe != null && quotes != null)
                probe.getQuoteInBackground(quotes);
        }

        /// <summary>The replay has ended: it is rewound, so a further pass over the same data starts at its beginning.</summary>
        internal void Finish()
        {
            if (probe != null && probe.reset != null)
                probe.reset();
        }
    }
}
