namespace ChartNavigation
{
    /// <summary>
    /// Where the chart puts the time it scrolls to (AdvancedChartControl.ScrollToTime); Default
    /// centres it.
    /// </summary>
    public enum ScrollAlignment
    {
        Default = 0,
    }
}
