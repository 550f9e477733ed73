namespace Optimization
{
    /// <summary>
    /// The history range a back-test runs over, counted back from now (BuilderSettings.RangeToDays gives its
    /// days; Custom takes the start and end the user picks). The settings store the value as an int: Day..Custom
    /// are the list the "Range" property offers, the ATTRange names are the same ranges under the day counts.
    /// </summary>
    public enum RangeType
    {
        Day = 0,
        ThreeDay = 1,
        FiveDay = 2,
        TenDay = 3,
        FifteenDay = 4,
        TwentyDay = 5,
        Month = 6,
        TwoMonth = 7,
        ThreeMonth = 8,
        SixMonth = 9,
        Year = 10,
        FiveYear = 11,
        TenYear = 12,
        Custom = 13,
        ATTRange1 = Day,
        ATTRange3 = ThreeDay,
        ATTRange5 = FiveDay,
        ATTRange10 = TenDay,
        ATTRange15 = FifteenDay,
        ATTRange20 = TwentyDay,
        ATTRange30 = Month,
        ATTRange60 = TwoMonth,
        ATTRange90 = ThreeMonth,
        ATTRange180 = SixMonth,
        ATTRange365 = Year,
        ATTRange1825 = FiveYear,
        ATTRange3650 = TenYear
    }
}
