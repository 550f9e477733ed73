using System;

namespace App.Messages
{
    /// <summary>
    /// Immutable date span; both ends are set only by the constructor.
    /// </summary>
    public class DateRange
    {
        private DateTime start;
        public DateTime Start
        {
            get { return start; }
            private set { start = value; }
        }

        private DateTime end;
        public DateTime End
        {
            get { return end; }
            private set { end = value; }
        }

        /// <summary>
        /// No check that start precedes end; reversed or equal values are kept as given.
        /// </summary>
        /// <summary>The report header's names of the two ends.</summary>
        public DateTime From() => Start;

        public DateTime To() => End;

        public DateRange(DateTime from, DateTime to)
        {
            Start = from;
            End = to;
        }

        /// <summary>
        /// Uses the current culture's default date format on both ends.
        /// </summary>
        public override string ToString()
        {
            return $"{Start} - {End}";
        }
    }
}
