namespace TradeApi.Instruments {
    /// <summary>
    /// How market depth levels are listed: one entry a price level, or every order as it is.
    /// </summary>
    public enum DepthAggregate {
        ByPriceLevel = 0,
        ByOrder = 1
    }
}
