namespace App.Messaging
{
    internal partial class HistoryLoader
    {
        /// <summary>
        /// The stream whose server the history is asked of (the per-server processor).
        /// </summary>
        internal SessionLessContext Parent { get; private set; }
    }
}
