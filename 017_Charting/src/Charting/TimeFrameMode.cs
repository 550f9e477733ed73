namespace Charting
{
    /// <summary>How the chart panel's date button sets the end of the chart's history: the latest bars, or a date the user picked.</summary>
    public enum TimeFrameMode
    {
        LastCandles,
        Mode_Manual,
    }
}
