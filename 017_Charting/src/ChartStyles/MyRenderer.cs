namespace ChartStyles
{
    /// <summary>
    /// Root of everything the chart draws in its windows (Charting.ChartIndicatorBase).
    /// </summary>
    public abstract class MyRenderer
    {
    }
}
