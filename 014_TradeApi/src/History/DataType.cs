namespace TradeApi.History
{
    /// <summary>
    /// What the bars are built from. The numbers are the program's history types (1 bid, 1000 ask,
    /// 4 trades).
    /// </summary>
    public enum DataType
    {
        Bid = 1,
        Ask = 1000,
        Trade = 4,
        BID = Bid,
        ASK = Ask,
        TRADE = Trade,
        Trades = Trade
    }
}
