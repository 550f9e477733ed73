using System;

namespace TradeApi.History
{
    /// <summary>
    /// Interval in UTC representation
    /// </summary>
    public sealed class Interval
    {
        /// <summary>
        /// Start of the interval in UTC
        /// </summary>
        public DateTime FromUtc
        { get { return fromUtc; } }
        /// <summary>
        /// End of the interval in UTC
        /// </summary>
        public DateTime ToUtc
        { get { return toUtc; } }

        /// <summary>
        /// Constructor for <see cref="Interval"/>
        /// </summary>
        /// <param name="fromUtc">From UTC</param>
        /// <param name="toUtc">To UTC></param>
        public Interval(DateTime fromUtc, DateTime toUtc)
        {
            // Equal ends are allowed, so a zero-length interval is valid.
            if (fromUtc > toUtc) { throw new ArgumentException("toUtc can't be greater fromUtc"); }
            this.fromUtc = fromUtc;
            this.toUtc = toUtc;
        }

        #region private fields
        private DateTime fromUtc, toUtc;
        #endregion
    }
}
