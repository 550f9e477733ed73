using System;

namespace TimeSelection
{
    /// <summary>The range a time selector shows after the user let go of a marker (its ValueChanged).</summary>
    public class TimeRangeChangedEventArgs : EventArgs
    {
        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }
    }
}
