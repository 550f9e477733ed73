namespace Charting
{
    /// <summary>
    /// The parts of the chart the user can show or hide.
    /// </summary>
    public enum CursorMode
    {
        DrawingToolbar = 0,
        Toolbar = 1,
        OrderEntry = 2,
        PreviousCloseLine = 3,
        TimeToNextBar = 4,
        DayHighLow = 5,
        InfoWindow = 6,
        VolumeBars = 7,
        TimeGrid = 8,
        PriceGrid = 9,
        Crosshair = 10,
        SettlementPrice = 11,
        PrevSettlementPrice = 12,
        Dividends = 13,
        TimeAndSales = 14,
        PriceStatistic = 15,
    }
}
