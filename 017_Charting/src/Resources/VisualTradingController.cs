namespace Resources
{
    /// <summary>
    /// What places, modifies and cancels the orders a chart or a ladder lets the user drag and click (the chart
    /// panel, the scalper's owner, the order entry): the one request the chart's trading tools send,
    /// VisualTrading(order or position, action, values), which is the chart's host request
    /// ChartStyles.IVisualTradingHost.
    /// </summary>
    public interface VisualTradingController : ChartStyles.IVisualTradingHost
    {
    }
}
