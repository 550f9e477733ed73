namespace ChartStyles
{
    /// <summary>
    /// What the chart asks of the panel that hosts it when the user acts on an order, a position
    /// or a price on the chart (drags a line, clicks its cancel or close button ...): the panel
    /// places, modifies or cancels through its order entry.
    /// </summary>
    public interface IVisualTradingHost
    {
        void VisualTrading(OrderTypes.PositionBase order, VisualTradingAction action, TradingContext args = null);
    }
}
