/*
 * Two enums list the VWAP calculation cycles and the price taken from each bar; every member has
 * an explicit integer value, so stored settings keep their meaning if members are reordered.
 */
using System.Drawing.Drawing2D;
using System.Reflection;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// Настройки VWAP
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum VWAPCalculationCycle
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Intraday = 3
    }
    /// <summary>
    /// Настройки VWAP
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum VWAPCalculationPrice
    {
        Close = 0,
        Open = 1,
        High = 2,
        Low = 3,
        Typical = 4,//типичная 
        Median = 5,//медианный 
        Weighted = 6//взвешенная 
    }
}
