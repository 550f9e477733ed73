/*
 * Carries a delay and an interval as public time spans for timing events.
 */
using System;

namespace Timing
{
    public class TimingEventArgs : EventArgs
    {
        public TimeSpan Delay;
        public TimeSpan Interval;
    }
}
