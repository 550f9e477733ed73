namespace HistoryData
{
    /// <summary>
    /// The history request's check of a bar it got from the server.
    /// </summary>
    internal static class HistoryBarChecks
    {
        /// <summary>
        /// A bar with its prices (the bar's own validity), kept in the answer.
        /// </summary>
        public static bool IsValid(this HistoryBar bar)
        {
            return bar.IsValidBar;
        }
    }
}
