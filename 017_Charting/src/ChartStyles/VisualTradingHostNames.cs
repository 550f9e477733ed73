namespace ChartStyles
{
    /// <summary>
    /// VisualTrading under the name the chart's action processor calls.
    /// </summary>
    public static class VisualTradingHostNames
    {
        public static void ChartVisualTrading(this IVisualTradingHost host, OrderTypes.PositionBase order, VisualTradingAction action, TradingContext args = null)
        {
            host.VisualTrading(order, action, args);
        }
    }
}
