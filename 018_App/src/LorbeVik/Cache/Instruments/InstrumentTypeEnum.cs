using com.TalnoNor.Trading.utils;
using System.Reflection;

namespace LorbeVik.Cache.Instruments
{
    /// <summary>
    /// An unassigned field of this type holds 0, which is GENERAL, not UNKNOWN.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum InstrumentTypeEnum
    {
        INS_HISTORY = -99,
        UNKNOWN = -1,
        GENERAL = 0,
        FOREX = 1,
        EQUITIES = 2,
        FUTURES = 3,
        OPTIONS = 4,
        CFD_INDEX = 5,
        FORWARD = 6,
        CFD_FUTURES = 7,
        INDICES = 8,
        PORTFOLIO = 9,
        CRYPTO_CCY = 10,
        SPREADBET = 11,
        BOND = 12,
        ETF = 13,
        TBILL = 14,
        SPOT = 15,
        CORPORATE = 16,
        FIXED_INCOME = 17,
        FUND = 18,
    }
}
