namespace TradeApi.History
{
    /// <summary>
    /// Unit of a time frame, numbered as the program's com.TalnoNor.Trading.cash.TimePeriods. Min
    /// is the smallest unit, the tick.
    /// </summary>
    public enum Period
    {
        Tick = 0,
        Second = 1,
        Minute = 2,
        Hour = 3,
        Day = 4,
        Week = 5,
        Month = 6,
        Year = 7,
        Min = Tick,
        SECOND1 = Second,
        MIN1 = Minute,
        HOUR1 = Hour,
        DAY1 = Day,
        WEEK = Week,
        MONTH = Month,
        YEAR = Year
    }
}
