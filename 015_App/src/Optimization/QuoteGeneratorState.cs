/*
 * Holds the working state of one quote generator: the info object given at construction plus a
 * pending tick counter, flags, the active generator, the current step and the best and last result
 * handlers.
 */
using System;
using LorbeVik.Cache.Instruments;
using AppPaths;
using ChartStyles;

namespace Optimization
{
    /// <summary>
    /// Объект хранящий свойства, относящиеся к алгоритму и проводимому тестированию
    /// </summary>
    internal partial class QuoteGeneratorState
    {
        public long PendingTicks;

        public InstrumentDescription Instrument;

        public IBacktestQuoteState ActiveGenerator;

        public bool IsInitialized;

        public ConditionCheck CurrentStep;

        public QuoteReceivedHandler BestResult;

        public QuoteReceivedHandler LastResult;

        public bool IsRunning;

        public bool IsCancelled;

        /// <summary>
        /// Stores the info object and sets the starting state: PendingTicks zero, references null,
        /// IsRunning and IsCancelled false, IsInitialized true and TestDurationRange beginning at
        /// zero ticks.
        /// </summary>
        public QuoteGeneratorState(QuoteGeneratorInfo quoteGeneratorInfo)
        {
            GeneratorInfo = quoteGeneratorInfo;

            PendingTicks = 0;
            Instrument = null;
            Signals = null;
            OrdersSummary = null;
            LastStepParameters = null;
            ActiveGenerator = null;
            IsInitialized = true;
            TestDurationRange = new ValueRange<TimeSpan>(new TimeSpan(0), new TimeSpan(864000000000));
            Calculator = null;

            CurrentStep = null;
            BestResult = null;
            LastResult = null;
            IsRunning = false;
            IsCancelled = false;
        }
    }
}
