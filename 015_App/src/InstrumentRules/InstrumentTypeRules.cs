using LorbeVik.Cache.Instruments;

namespace InstrumentRules
{
    /// <summary>
    /// Which kinds of instrument a portfolio model may hold (the model's asset allocation offers only these in
    /// its add-asset dialog). A model is a long-only allocation of cash held in securities, rebalanced by
    /// buying and selling them: shares, ETFs, funds and the fixed-income kinds (bonds, corporate bonds,
    /// fixed income, bills). Derivatives, FX, CFDs, spread bets, indices and portfolios are not model holdings.
    /// </summary>
    public static class InstrumentTypeRules
    {
        public static bool IsModelInstrumentType(InstrumentTypeEnum type)
        {
            switch (type)
            {
                case InstrumentTypeEnum.EQUITIES:
                case InstrumentTypeEnum.ETF:
                case InstrumentTypeEnum.FUND:
                case InstrumentTypeEnum.BOND:
                case InstrumentTypeEnum.CORPORATE:
                case InstrumentTypeEnum.FIXED_INCOME:
                case InstrumentTypeEnum.TBILL:
                    return true;
                default:
                    return false;
            }
        }
    }
}
