using System;
using App.IxmevoHistory;

namespace Optimization
{
    internal partial class QuoteGeneratorState
    {
        /// <summary>The replay the run reads its quotes from.</summary>
        public QuoteGeneratorInfo GeneratorInfo;

        /// <summary>The strategy under test (null for an indicator).</summary>
        public Indicators.CustomColumnFactory TestStrategy;

        /// <summary>The tester's quote cache, which builds the strategy's bars from the replayed quotes.</summary>
        public TradeHistory.QuoteCache QuoteCache;

        /// <summary>The tester's data cache (positions and orders repriced on each quote).</summary>
        public TradeHistory.DataCache2 TesterCache;

        /// <summary>The instrument under test as the terminal's caches know it.</summary>
        public Trading.Orders.IInstrument InstrumentInfo;

        /// <summary>The hours of the day replayed when only the main session is tested.</summary>
        public Charting.Interval<TimeSpan> SessionTimes;

        /// <summary>The simulated trade server of the run.</summary>
        public EmulatorHandle Emulator;

        /// <summary>Whether the strategy is initialised for updates on each quote.</summary>
        public Func<Indicators.CustomColumnFactory, bool> UpdateCheck;
    }
}
