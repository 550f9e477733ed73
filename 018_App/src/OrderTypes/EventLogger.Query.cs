using System;
using System.Collections;
using System.Collections.Generic;

namespace OrderTypes
{
    public partial class EventLogger
    {
        /// <summary>
        /// The logged events between the two times whose types the filter names (the log files read as
        /// LoadEntries reads them, synchronously).
        /// </summary>
        public List<LogEntry> GetEvents(DateTime from, DateTime to, Hashtable filter)
        {
            List<LogEntry> result = null;
            LoadEntries(from, to, state =>
            {
                if (state is List<LogEntry> entries)
                    result = entries;
            }, filter ?? new Hashtable());
            return result ?? new List<LogEntry>();
        }
    }
}
