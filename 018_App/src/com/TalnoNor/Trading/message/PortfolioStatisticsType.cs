/*
 * Declares byte-backed portfolio statistics kinds numbered 0 to 14 without gaps; the byte base
 * caps values at 255, and PortfolioGrowth (0) is the default.
 */
using Charting;
using System.Reflection;

namespace com.TalnoNor.Trading.message
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum PortfolioStatisticsType : byte
    {
        PortfolioGrowth = 0,
        DailyPortfolioReturn = 1,
        MonthlyPortfolioReturn = 2,
        MonthlyStatistics = 3,
        DailyInstrumentReturn = 4,
        DailyCashReturn = 5,
        MonthlyInstrumentReturn = 6,
        MonthlyCashReturn = 7,
        Drawdowns = 8,
        MaxDrawdown = 9,
        MonthlyBestWorstInstrumentReturn = 10,
        MonthlyBestWorstCashReturn = 11,
        InvestedAmount = 12,
        PortfolioAllocation = 13,
        TotalReturn = 14
    }
}
