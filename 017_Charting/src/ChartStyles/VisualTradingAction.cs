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
        // The requests of the chart's trading lines and trading menu (the panel's order entry runs them).
        Breakeven = 7,
        CancelByAccount = 8,
        CancelByInstrument = 9,
        CancelStopLoss = 10,
        CancelTakeProfit = 11,
        CloseAll = 12,
        ModifyLimitPrice = 13,
        SetLimitPrice = 14,
        cancelTrailingStopOrder = 15,
        changeTrailingStop = 16,
        PrepareBo = 17,
        SetRightScale = 18,
        // The requests the panel's order entry carries out for the chart's trading lines (trailing stops, closing,
        // the SL/TP legs being set or removed, quantity and order changes).
        TrailingStop = 19,
        TrailingStopOnPosition = 20,
        TrailingStopOnOrder = 21,
        AllPositionsClose = 22,
        OrderAndSimiliarPositionsClose = 23,
        CloseByMarket = 24,
        NotTrackPositions = 25,
        TEMPActiveSlPriceLocked = 27,
        TEMPActiveSlLimitPrice = 28,
        TEMPDeleteSlPrice = 29,
        TEMPsetActiveTP = 30,
        TEMPDeleteTP = 32,
        BreakevenPointSetup = 33,
        ChangeQuantity = 34,
        ClosePositions = 35,
        // The scalper's requests from its ladder (closing, the SL/TP legs dragged, created, moved or removed, an order's
        // price moved).
        CancelingSL = 38,
        CancelingTP = 39,
        CloseAllPositions = 40,
        DragSLL_Adjusting = 42,
        DragSL_Adjusting = 43,
        DragSL_Creating = 44,
        DragTP_Adjusting = 45,
        DragTP_Creating = 46,
        ModifyAttachedStopLoss = 48,
        ModifyPrice = 49,
        ModifyStopLimit = 50,
        ModifyStopLoss = 51,
        ModifyStopLossLimit = 52,
        MoveTakeProfit = 53,
        PlaceTakeProfit = 54,
        RemoveTakeProfit = 55,
    }
}
