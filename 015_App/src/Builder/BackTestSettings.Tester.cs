using System;
using System.Collections.Generic;

namespace Builder
{
    /// <summary>
    /// The settings as the back-tester reads them when it runs this item (Optimization.BackTester).
    /// </summary>
    public partial class BackTestSettings
    {
        /// <summary>The start of the history range (the "From" setting of a custom range).</summary>
        internal DateTime FromDate
        {
            get { return rangeStart; }
        }

        /// <summary>The end of the history range.</summary>
        internal DateTime ToDate
        {
            get { return rangeEnd; }
        }

        /// <summary>The time frame the strategy is tested on (the "Period" setting).</summary>
        internal Charting3.TimeFrameInfo TimeFrameInfo
        {
            get { return timeFrame; }
        }

        /// <summary>The delay of an order's arrival at the simulated server (tick runs).</summary>
        internal TimeSpan Latency
        {
            get { return latency; }
        }

        /// <summary>Quotes of every session are replayed, not only those inside SessionTimes.</summary>
        internal bool AllSessions
        {
            get { return !onlyMainSession; }
        }

        /// <summary>The hours of the day a run replays when only the main session is tested.</summary>
        internal Charting.Interval<TimeSpan> SessionTimes
        {
            get { return sessionTimeInterval; }
        }

        /// <summary>The additional instruments of the test with their history types.</summary>
        internal List<com.TalnoNor.Trading.util.ScripItemBackTestingData> AdditionalData
        {
            get { return additionalInstruments; }
        }

        /// <summary>An optimization of this item is tested walk-forward (in-sample optimization, out-of-sample test).</summary>
        internal bool UseWalkForward
        {
            get { return useWalkForward; }
        }

        /// <summary>The strategy the last back test of this item ran (the back-tester sets it).</summary>
        internal Indicators.CustomColumnFactory TestedStrategy { get; set; }

        /// <summary>The strategy instance of the running optimization pass (the back-tester sets it).</summary>
        internal Indicators.CustomColumnFactory OptimizedStrategy { get; set; }

        /// <summary>The script process the back-tester runs for this item; the item takes its inputs (LoadParameters).</summary>
        internal ProjectModel.ErrorReporter ActiveProcess
        {
            get { return activeProcess; }
            set
            {
                activeProcess = value;
                LoadParameters(value);
            }
        }

        private ProjectModel.ErrorReporter activeProcess;

        /// <summary>The search an optimization of this item runs (the "OptAlgoType" setting).</summary>
        internal Optimization.OptimizationAlgorithm AlgorithmType
        {
            get { return optimizationAlgorithm; }
        }

        /// <summary>The most epochs the search runs (the "CycleLimit" setting).</summary>
        internal int MaxIterations
        {
            get { return cycleLimit; }
        }

        /// <summary>The genetic search's chromosomes (the "Chromosomes count" setting).</summary>
        internal int PopulationSize
        {
            get { return chromosomesCount; }
        }

        /// <summary>The other searches' particles (the "Particles count" setting).</summary>
        internal int SampleSize
        {
            get { return particlesCount; }
        }

        /// <summary>The genetic search keeps the best chromosome of a generation in the next (the "Use elitism" setting).</summary>
        internal bool KeepElite
        {
            get { return useElitism; }
        }

        /// <summary>The optimization window of a walk-forward step (the "ISPeriod" setting) and its re-test window ("OSPeriod").</summary>
        internal TimeSpan InSamplePeriod
        {
            get { return isPeriod; }
        }

        internal TimeSpan OutOfSamplePeriod
        {
            get { return osPeriod; }
        }

        /// <summary>The ids of the test's instruments: the main one first, then the additional ones.</summary>
        internal List<string> InstrumentIds
        {
            get
            {
                List<string> ids = new List<string>();
                if (instrument != null)
                    ids.Add(instrument.InstrumentId);
                foreach (com.TalnoNor.Trading.util.ScripItemBackTestingData data in additionalInstruments)
                    if (data.instrument != null)
                        ids.Add(data.instrument.InstrumentId);
                return ids;
            }
        }

        /// <summary>How many optimizations of this item were started.</summary>
        internal int RunCount { get; set; }
    }
}
