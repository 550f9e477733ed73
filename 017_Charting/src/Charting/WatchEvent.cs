namespace Charting
{
    /// <summary>
    /// What the chart reports to its observer (ChartWatch.RaiseWatch).
    /// </summary>
    public enum WatchEvent
    {
        /// <summary>The series and all indicator data have loaded.</summary>
        AllLoadingFinished
    }
}
