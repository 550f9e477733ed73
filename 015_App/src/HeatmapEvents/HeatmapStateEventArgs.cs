namespace HeatmapEvents
{
    /// <summary>
    /// The heatmap's state when its list tab changes: the server calculation (heatmap algorithm) and the instrument list
    /// it runs on, which the heatmap loads the list's figures by.
    /// </summary>
    internal class HeatmapStateEventArgs : GradationScale.HeatmapCacheInfo
    {
        internal HeatmapStateEventArgs(long algorithmId, long instrumentListId) : base(algorithmId, instrumentListId)
        {
        }
    }
}
