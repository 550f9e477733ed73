/*
 * Converts the instrument-type text found in report cells into an InstrumentTypeEnum value by
 * looking it up in a fixed table, and returns UNKNOWN for any text that is not in the table.
 */
namespace Reports
{
    using System.Collections.Generic;
    using LorbeVik.Cache.Instruments;

    internal static class InstrumentTypeMapper
    {
        /// <summary>
        /// Keys are matched exactly and case-sensitively by the default string comparer, so "forex"
        /// or "Forex " with a trailing space both fall through to UNKNOWN. Each added label needs
        /// its exact spelling here.
        /// </summary>
        private static readonly Dictionary<string, InstrumentTypeEnum> instrumentTypes = new Dictionary<string, InstrumentTypeEnum>
            {
                {"UNKNOWN", InstrumentTypeEnum.UNKNOWN},
                {"General", InstrumentTypeEnum.GENERAL},
                {"Forex", InstrumentTypeEnum.FOREX},
                {"Equities", InstrumentTypeEnum.EQUITIES},
                {"Futures", InstrumentTypeEnum.FUTURES},
                {"Options", InstrumentTypeEnum.OPTIONS},
                {"Equities CFD", InstrumentTypeEnum.CFD_INDEX},
                {"Forward", InstrumentTypeEnum.FORWARD},
                {"Futures CFD", InstrumentTypeEnum.CFD_FUTURES},
                {"Indices", InstrumentTypeEnum.INDICES},
                {"Crypto ccy", InstrumentTypeEnum.CRYPTO_CCY},
                {"Spreadbet", InstrumentTypeEnum.SPREADBET},
                {"Bond", InstrumentTypeEnum.BOND},
                {"ETF", InstrumentTypeEnum.ETF},
                {"T-Bill", InstrumentTypeEnum.TBILL}, 
                {"Spot", InstrumentTypeEnum.SPOT}, 
                {"Corporate", InstrumentTypeEnum.CORPORATE},
            };

        public static InstrumentTypeEnum MapInstrumentType(string symbolTypeStr)
        {
            // A null symbolTypeStr makes Dictionary.TryGetValue throw ArgumentNullException rather
            // than return UNKNOWN.
            if (!instrumentTypes.TryGetValue(symbolTypeStr, out var res))
            {
                return InstrumentTypeEnum.UNKNOWN;
            }

            return res;
        }
    }
}
