namespace Resources
{
    /// <summary>
    /// What handles the requests of the alert lines drawn on a chart (the chart panel): edit,
    /// move or remove the alert.
    /// </summary>
    public interface IChartAlertsController
    {
        void ChartAlerts(com.TalnoNor.Trading.Alerts.InstrumentAlert alert, ChartStyles.AlertAction action, ChartStyles.AlertMoveArgs args = null);
    }
}
