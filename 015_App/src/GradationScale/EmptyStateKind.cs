namespace GradationScale
{
    /// <summary>
    /// What the heatmap area shows instead of tiles: nothing (None), the no-data text (Initial,
    /// NoData), the waiting text while its data loads (WaitingData, Loading) or the text that the
    /// filter leaves nothing (NoDataForCurrentFilter, FilteredOut).
    /// </summary>
    public enum EmptyStateKind
    {
        None,
        Initial,
        NoData,
        WaitingData,
        NoDataForCurrentFilter,
        Loading = WaitingData,
        FilteredOut = NoDataForCurrentFilter
    }
}
