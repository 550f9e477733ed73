namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The columns of a chart-data export (ExportDataSettings): the date and time parts, the bar prices and volume, the quote and trade columns.
    /// </summary>
    public enum ChartDataFields
    {
        SpaceDate,
        Date,
        DateTimeGlue,
        TimeGlue,
        Time,
        TicksTime,
        Open,
        Close,
        Low,
        High,
        Volume,
        Ask,
        AskVol,
        Bid,
        BidVol,
        Last,
        LastVol
    }
}
