namespace TradeApi.Quotes {
    /// <summary>
    /// Side of a market depth level, numbered as the program's level 2 quotes (1 bid, 2 ask).
    /// </summary>
    public enum Level2Side {
        Bid = 1,
        Ask = 2
    }
}
