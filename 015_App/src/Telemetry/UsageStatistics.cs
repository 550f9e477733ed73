using System;

namespace Telemetry
{
    /// <summary>
    /// The terminal's own usage record: when the user's session was started (the main window marks
    /// it once the session's data is loaded). Nothing is sent anywhere.
    /// </summary>
    public class UsageStatistics
    {
        private static readonly UsageStatistics instance = new UsageStatistics();

        public static UsageStatistics GetInstance()
        {
            return instance;
        }

        public DateTime StartedAt { get; private set; }

        public void MarkStarted()
        {
            StartedAt = DateTime.UtcNow;
        }
    }
}
