using LorbeVik.Cache.Instruments;

namespace Actions
{
    /// <summary>
    /// The instrument kinds the symbol lookup's search names (InstrumentSelector), as the kinds this program's
    /// instruments carry: futures of any kind are FUTURES, calls and puts (on shares or futures) and option
    /// strategies OPTIONS, shares and depositary receipts EQUITIES, exchange-traded funds and notes ETF, spreads
    /// the spread kind, combo strategies the user's portfolio instruments, and the option master entry the
    /// lookup's non-fixed (on demand) entry.
    /// </summary>
    public static class InstrumentTypeNames
    {
        extension(InstrumentTypeEnum)
        {
            public static InstrumentTypeEnum SECURITY_FUTURE => InstrumentTypeEnum.FUTURES;
            public static InstrumentTypeEnum IndividualFuture => InstrumentTypeEnum.FUTURES;
            public static InstrumentTypeEnum CALL => InstrumentTypeEnum.OPTIONS;
            public static InstrumentTypeEnum PUT => InstrumentTypeEnum.OPTIONS;
            public static InstrumentTypeEnum OPT_ON_SEC_FUTURE_CALL => InstrumentTypeEnum.OPTIONS;
            public static InstrumentTypeEnum OPT_ON_SEC_FUTURE_PUT => InstrumentTypeEnum.OPTIONS;
            public static InstrumentTypeEnum Strategy => InstrumentTypeEnum.OPTIONS;
            public static InstrumentTypeEnum SPREAD => InstrumentTypeEnum.Spread;
            public static InstrumentTypeEnum EQUITY => InstrumentTypeEnum.EQUITIES;
            public static InstrumentTypeEnum ADR => InstrumentTypeEnum.EQUITIES;
            public static InstrumentTypeEnum ETFC => InstrumentTypeEnum.ETF;
            public static InstrumentTypeEnum ETNs => InstrumentTypeEnum.ETF;
            public static InstrumentTypeEnum OPT_MASTER => InstrumentTypeEnum.NON_FIXED;
            public static InstrumentTypeEnum COMBO_STRATEGY => InstrumentTypeEnum.PORTFOLIO;
        }
    }
}
