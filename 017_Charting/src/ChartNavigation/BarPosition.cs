namespace ChartNavigation
{
    /// <summary>
    /// Where the chart puts the bar of the time it jumps to (AdvancedChartControl.JumpToTime):
    /// First_On_Window makes it the first (leftmost) bar of the window.
    /// </summary>
    public enum BarPosition
    {
        First_On_Window = 0,
    }
}
