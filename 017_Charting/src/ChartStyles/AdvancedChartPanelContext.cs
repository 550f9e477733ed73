namespace ChartStyles
{
    /// <summary>
    /// The chart panel as the chart's trading lines (orders, positions, SL/TP, alerts) see it.
    /// </summary>
    public interface AdvancedChartPanelContext : ChartPanelContext
    {
    }
}
