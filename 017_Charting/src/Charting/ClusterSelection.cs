namespace Charting
{
    /// <summary>The trades a cluster load used (HistoryProvider.GetSelection).</summary>
    public class ClusterSelection
    {
        private readonly Charting3.ChartHost trades;

        public ClusterSelection(Charting3.ChartHost trades)
        {
            this.trades = trades;
        }

        /// <summary>The trades are still being loaded (the load's wait ended before they arrived).</summary>
        public bool HasPendingRequest()
        {
            return trades != null && trades.Loading;
        }
    }
}
