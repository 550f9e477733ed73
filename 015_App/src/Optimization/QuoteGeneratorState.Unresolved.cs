using System;
using LorbeVik.Cache.Instruments;
using AppPaths;

namespace Optimization
{
    internal partial class QuoteGeneratorState
    {
        partial void ResetRunResults()
        {
            Signals = null;
            OrdersSummary = null;
            LastStepParameters = null;
            // 864000000000 ticks is 100 days (10,000,000 ticks per second times 86,400 seconds
            // times 100), so the duration range starts as 0 to 100 days.
            TestDurationRange = new ValueRange<TimeSpan>(new TimeSpan(0), new TimeSpan(864000000000));
            Calculator = null;
        }
    }
}
