namespace IpoCalendar
{
    /// <summary>
    /// What the IPO calendar selects: one day, one week, one month, or a range of days picked with
    /// two clicks.
    /// </summary>
    public enum CalendarViewMode
    {
        Day,
        Week,
        Month,
        Range
    }
}
