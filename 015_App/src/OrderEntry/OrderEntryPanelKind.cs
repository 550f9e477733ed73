namespace OrderEntry
{
    /// <summary>
    /// Which order entry asks for the order types, validities and checks of an order: the full new
    /// order entry, the compact one, the chart's, the simple (MAM) one, the portfolio's, the modify
    /// panels of an order or of an open position; Default when the caller is no order entry.
    /// </summary>
    public enum OrderEntryPanelKind
    {
        Default,
        NEW_ORDER_ENTRY,
        NewStyleCompact,
        advancedChart,
        SimpleOrderEntryPanel,
        Portfolio,
        MODIFY,
        ModifyPosition
    }
}
