namespace ChartStyles
{
    /// <summary>
    /// What the user did to an order or position line on the chart.
    /// </summary>
    public enum VisualTradingAction
    {
        Default = 0,
        ORDER_SL = 1,
        ORDER_TP = 2,
        ORDER_PENDING_PRICE_MODIFY = 3,
        ORDER_CANCEL = 4,
        ORDER_MOBILE_TO_MARKET = 5,
        PositionClose = 6,
    }
}
