namespace TradeApi.History
{
    /// <summary>
    /// Price of a bar. The numbers are the columns of the program's bar store
    /// (com.TalnoNor.Trading.cash.PriceType): 4 is (H+L)/2, 5 (H+L+C)/3, 6 (H+L+2C)/4.
    /// </summary>
    public enum PriceType
    {
        Open = 0,
        Close = 1,
        High = 2,
        Low = 3,
        Medium = 4,
        Typical = 5,
        Weighted = 6,
        Median = Medium
    }
}
