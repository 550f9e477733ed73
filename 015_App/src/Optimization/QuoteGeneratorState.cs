using System;
using LorbeVik.Cache.Instruments;
using AppPaths;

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

        public QuoteGeneratorState(QuoteGeneratorInfo quoteGeneratorInfo)
        {
            GeneratorInfo = quoteGeneratorInfo;

            PendingTicks = 0;
            Instrument = null;
            ActiveGenerator = null;
            // Starts true although nothing else is set yet; every other field is reset to null,
            // zero or false here.
            IsInitialized = true;

            CurrentStep = null;
            BestResult = null;
            LastResult = null;
            IsRunning = false;
            IsCancelled = false;
            ResetRunResults();
        }

        /// <summary>
        /// The run's signals, order summary, last step's parameters, duration range and
        /// calculator (QuoteGeneratorState.Unresolved.cs), which rest on parts not in this build.
        /// </summary>
        partial void ResetRunResults();
    }
}
