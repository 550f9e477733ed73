namespace ChartStyles
{
    /// <summary>
    /// What the user did to an alert line on the chart.
    /// </summary>
    public enum AlertAction
    {
        Edit = 0,
        Move = 1,
        Remove = 2,
    }
}
