using System;

namespace Charting
{
    /// <summary>
    /// A series the chart draws: Count points, each with values by level (level 0 is the time or
    /// x value, level 1 the y value; bar series add open, high, low, volume levels).
    /// </summary>
    public abstract partial class ChartSeries : ILevelSeries, IDisposable
    {
        public abstract int Count { get; }

        public virtual int Length
        {
            get { return Count; }
        }

        public abstract double GetValue(int index, int level);

        /// <summary>
        /// The time of a point in ticks; by default the level's value read as ticks.
        /// </summary>
        public virtual long GetTimeExact(int index, int level)
        {
            return (long)GetValue(index, level);
        }

        public virtual void Dispose()
        {
        }
    }
}
