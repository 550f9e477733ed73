using System;
using System.Collections.Concurrent;

namespace Trading.Orders
{
    /// <summary>
    /// Tracks quote arrival rates per service type using a sliding time window.
    /// Designed to be instantiated once in <see cref="InstrumentQuoteState"/> (per instrument).
    /// </summary>
    public class QuoteRateTracker
    {
        private readonly ConcurrentDictionary<int, MessageRateWindow> counters =
            new ConcurrentDictionary<int, MessageRateWindow>();

        /// <summary>
        /// The global diagnostic toggle. Defaults to off.
        /// </summary>
        private static bool isEnabled = false;
        /// <summary>
        /// Shared by every tracker. While it is false nothing is recorded, and rates keep their
        /// last stored windows.
        /// </summary>
        public static bool IsEnabled { get => isEnabled; set => isEnabled = value; }

        /// <summary>
        /// Records a quote arrival, bucketed by its service type.
        /// Bails out early if diagnostics are disabled.
        /// </summary>
        public void RecordQuote(com.TalnoNor.Trading.message.QuoteMessage quote)
        {
            if (!IsEnabled) return;
            var service = quote.Type;
            // Check-then-set without locking. Concurrent first quotes for a service can create two
            // windows, and the events in the replaced window are lost.
            if (!counters.TryGetValue(service, out var counter))
            {
                counters[service] = counter = new MessageRateWindow(windowSizeSeconds: 60);
            }
            counter.RecordEvent();
        }

        /// <summary>
        /// Returns the quotes-per-second rate for a specific service type over the last 60 seconds.
        /// Returns 0 if no data has been recorded for that service.
        /// </summary>
        public int GetRate(int service)
        {
            // A service that has never been recorded reports 0, the same as an idle one.
            return counters.TryGetValue(service, out var counter) ? counter.GetRatePerSecond() : 0;
        }
    }
}
