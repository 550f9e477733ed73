using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Screens
{
    /// <summary>
    /// The errors a session met, in the order they came (the main window adds each unexpected exception it reports
    /// while a session and its account data exist; the program log already has the text; nothing in the source reads the entries yet). One log per session; the
    /// oldest entries go once more than MaxEntries are kept.
    /// </summary>
    public class SessionErrorLog
    {
        public const int MaxEntries = 100;

        private static readonly ConditionalWeakTable<Charting.UserSession, SessionErrorLog> logs = new ConditionalWeakTable<Charting.UserSession, SessionErrorLog>();

        private readonly List<KeyValuePair<DateTime, Exception>> entries = new List<KeyValuePair<DateTime, Exception>>();

        /// <summary>The session's log, made on first use.</summary>
        public static SessionErrorLog Of(Charting.UserSession session)
        {
            return logs.GetValue(session, s => new SessionErrorLog());
        }

        public void Add(Exception ex)
        {
            if (ex == null)
                return;
            lock (entries)
            {
                entries.Add(new KeyValuePair<DateTime, Exception>(DateTime.Now, ex));
                if (entries.Count > MaxEntries)
                    entries.RemoveAt(0);
            }
        }
    }
}
