using System.Collections;

namespace ChartStyles
{
    /// <summary>
    /// The panel that hosts a chart (the chart panel): it opens the screens the chart's commands
    /// ask for (settings, properties, lookups, confirmations ...), trades from the chart, edits,
    /// moves and removes the alerts drawn on it, and runs the panel-level commands.
    /// </summary>
    public interface ChartPanelContext : IVisualTradingHost, ScreenContext
    {
        void ChartAlerts(com.TalnoNor.Trading.Alerts.InstrumentAlert alert, AlertAction action, AlertMoveArgs args = null);

        void ProcessAction(int actionType);
    }
}
