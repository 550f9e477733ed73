/*
 * Declares day-count enums for months and years, whose members carry Description strings, and
 * OptionTypeEnum with explicit values 0 to 2.
 */
using System.Reflection;
using System.ComponentModel;

namespace LorbeVik.Cache.Instruments
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum DaysPerMonthType
    {
        [Description("DaysPerMonthType.Default")] Default,
        [Description("DaysPerMonthType.Actual")] Actual
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum DaysPerYearType
    {
        [Description("DaysPerYearType.Default")] Default,
        [Description("DaysPerMonthType.Actual")] Actual,
        /// <summary>
        /// Implicit numbering gives Default 0 and Actual 1, so Const365 is 2.
        /// </summary>
        [Description("DaysPerYearType.365")] Const365
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum OptionTypeEnum
    {
        None = 0,
        Fake = 1,
        Real = 2
    }
}
