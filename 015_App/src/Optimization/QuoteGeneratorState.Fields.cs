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

        /// <summary>The run's signals, its orders' summary, its last step's parameters and its calculator, cleared for a new run.</summary>
        public object Signals;
        public object OrdersSummary;
        public object LastStepParameters;
        public object Calculator;

        /// <summary>The durations the run's test may take (0 to 100 days when it starts).</summary>
        public ChartStyles.ValueRange<TimeSpan> TestDurationRange;

        /// <summary>Whether the strategy is initialised for updates on each quote.</summary>
        public Func<Indicators.CustomColumnFactory, bool> UpdateCheck;
    }
}
