namespace Resources
{
    /// <summary>
    /// The values of a trading request as the scalper names them: the chart's ChartStyles.TradingContext (the
    /// price, the order, the positions or orders acted on, the callbacks), under its name.
    /// </summary>
    public class VisualTradingArgs : ChartStyles.TradingContext
    {
    }
}
