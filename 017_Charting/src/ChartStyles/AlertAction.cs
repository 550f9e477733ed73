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
        // The chart panel's names of the same requests: open the alert's screen, send the
        // dragged price, delete the alert.
        PrepareCreateAlert = Edit,
        ModifyAlert = Move,
        RemoveAlert = Remove,
    }
}
