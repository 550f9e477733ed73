/*
 * Chart time units in declaration order, coded 0 (Tick) to 7 (Year); from Second up, a larger code
 * means a longer unit, so Minute (2) compares below Hour (3). Each member's LocalizedDescription
 * is a key of the form enum.TimePeriods plus its name.
 */
using Charting;

namespace com.TalnoNor.Trading.cash
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum TimePeriods
    {
        [LocalizedDescription("enum.TimePeriods.Tick")]
        Tick,
        [LocalizedDescription("enum.TimePeriods.Second")]
        Second,
        [LocalizedDescription("enum.TimePeriods.Minute")]
        Minute,
        [LocalizedDescription("enum.TimePeriods.Hour")]
        Hour,
        [LocalizedDescription("enum.TimePeriods.Day")]
        Day,
        [LocalizedDescription("enum.TimePeriods.Week")]
        Week,
        [LocalizedDescription("enum.TimePeriods.Month")]
        Month,
        [LocalizedDescription("enum.TimePeriods.Year")]
        Year
    }
}
