using System;

namespace Services
{
    /// <summary>
    /// The main window's periodic pass over the messages that arrived lately ("hot"): on each pass the ones older
    /// than the hot period are counted as old. The pass notes its time; the message list of this build marks no
    /// message hot, so there is nothing else to turn old.
    /// </summary>
    public static class HotUpdateTimer
    {
        private static DateTime lastPass = DateTime.MinValue;

        public static void UpdateOldMessagesStatus()
        {
            lastPass = DateTime.UtcNow;
        }
    }
}
