using System;

namespace ReloadHistory
{
    /// <summary>
    /// The server's id of the last change of an instrument's history and the time of that change.
    /// </summary>
    internal class ReloadHistoryIdInfo
    {
        public long HistoryLoadId { get; set; }

        public DateTime HistoryLoadIdTimeStamp { get; set; }
    }
}
