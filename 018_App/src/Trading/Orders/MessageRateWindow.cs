using System;
using System.Collections.Concurrent;

namespace Trading.Orders
{
    /// <summary>
    /// A sliding-window rate counter. Stores individual event arrival timestamps
    /// in a ConcurrentQueue and prunes entries older than the window.
    /// </summary>
    internal class MessageRateWindow
    {
        private readonly ConcurrentQueue<DateTime> timestamps = new ConcurrentQueue<DateTime>();
        private readonly int windowSizeSeconds;

        public MessageRateWindow(int windowSizeSeconds = 60)
        {
            this.windowSizeSeconds = windowSizeSeconds;
        }

        /// <summary>
        /// Records a new event and prunes events older than the window.
        /// </summary>
        public void RecordEvent()
        {
            var now = DateTime.UtcNow;
            timestamps.Enqueue(now);
            // Prune old entries
            var cutoff = now.AddTicks(-windowSizeSeconds * TimeSpan.TicksPerSecond);
            // Assumes timestamps are queued in time order. Pruning is serialized so the peek and
            // the dequeue act on the same entry.
            lock (timestamps)
            {
                while (timestamps.TryPeek(out var oldest) && oldest < cutoff)
                {
                    timestamps.TryDequeue(out _);
                }
            }
        }

        /// <summary>
        /// Returns the average number of events per second since the oldest recorded event.
        /// </summary>
        public int GetRatePerSecond()
        {
            if (timestamps.IsEmpty) return 0;
            timestamps.TryPeek(out var oldest);
            // Divides by whole seconds since the oldest stored event, with the fraction truncated
            // and a minimum of 1. Example: 90 events with the oldest 45.7 s old gives 90 / 45 = 2.
            // The result is integer division, so 3 events over 4 s read as 0. No pruning happens
            // here, so old events stay counted until the next RecordEvent.
            var totalSeconds = (int)(DateTime.UtcNow - oldest).TotalSeconds;
            if (totalSeconds <= 0) totalSeconds = 1;
            return timestamps.Count / totalSeconds;
        }
    }
}
