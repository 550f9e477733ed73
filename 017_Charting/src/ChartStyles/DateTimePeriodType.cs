namespace ChartStyles
{
    /// <summary>
    /// The period a volume profile covers; the numbers are the combo positions of the settings.
    /// </summary>
    public enum DateTimePeriodType
    {
        Today = 0,
        Yesterday = 1,
        CurrentWeek = 2,
        LastWeek = 3,
        CurrentMonth = 4,
        LastMonth = 5,
        CustomRange = 6,
        // The all-prices group's name of the custom range.
        Custom = CustomRange,
    }
}
