namespace Charting
{
    /// <summary>
    /// The columns of a chart export.
    /// </summary>
    public enum ExportField
    {
        Date = 0,
        BarDate = 1,
        TickDate = 2,
        Time = 3,
        BarTime = 4,
        TickTime = 5,
        Open = 6,
        Close = 7,
        Low = 8,
        High = 9,
        Volume = 10,
        Ask = 11,
        AskVolume = 12,
        Bid = 13,
        BidVolume = 14,
        Last = 15,
        LastVolume = 16,
    }
}
