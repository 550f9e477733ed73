/*
 * Maps instrument type labels to InstrumentTypeEnum values, falling back to UNKNOWN for any label
 * not in the table; the text of UNKNOWN itself is also a key.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace InstrumentTypes
{
    static class InstrumentTypeParser
    {
        /// <summary>
        /// Keys must match exactly, because the default comparer is ordinal and case-sensitive:
        /// "forex" or "Forex " give UNKNOWN. Labels need not match enum names; for example,
        /// "Equities CFD" maps to CFD_INDEX.
        /// </summary>
        static readonly Dictionary<string, InstrumentTypeEnum> InstrumentTypesByName =
            new Dictionary<string, InstrumentTypeEnum>
        {
            { InstrumentTypeEnum.UNKNOWN.ToString(), InstrumentTypeEnum.UNKNOWN},
            { "General",  InstrumentTypeEnum.GENERAL},
            { "Forex", InstrumentTypeEnum.FOREX},
            { "Equities", InstrumentTypeEnum.EQUITIES},
            { "Futures", InstrumentTypeEnum.FUTURES},
            { "Options", InstrumentTypeEnum.OPTIONS},
            { "Equities CFD", InstrumentTypeEnum.CFD_INDEX},
            { "Forward", InstrumentTypeEnum.FORWARD},
            { "Futures CFD", InstrumentTypeEnum.CFD_FUTURES},
            { "Indices", InstrumentTypeEnum.INDICES},
            { "Crypto ccy", InstrumentTypeEnum.CRYPTO_CCY},
            { "Spreadbet", InstrumentTypeEnum.SPREADBET},
            { "FixedIncome", InstrumentTypeEnum.FIXED_INCOME},
            { "ETF", InstrumentTypeEnum.ETF},
            { "T-Bill", InstrumentTypeEnum.TBILL},
            { "Spot", InstrumentTypeEnum.SPOT},
            { "Corporate", InstrumentTypeEnum.CORPORATE},
            { "Fund", InstrumentTypeEnum.FUND},
        };
        public static InstrumentTypeEnum ParseInstrumentType(string symbolTypeStr)
        {
            InstrumentTypeEnum symboltype;
            // A null argument makes TryGetValue throw ArgumentNullException instead of returning
            // UNKNOWN.
            if (!InstrumentTypesByName.TryGetValue(symbolTypeStr, out symboltype))
            {
                return InstrumentTypeEnum.UNKNOWN;
            }
            return symboltype;
        }
    }
}
