namespace TradeApi.Instruments
{
    /// <summary>
    /// Kind of an instrument, one for each Instrument subclass, and the index kinds scripts test.
    /// </summary>
    public enum InstrumentType
    {
        Forex,
        Equity,
        Future,
        Option,
        CFD,
        Forward,
        Indice,
        Crypto,
        SpreadBet,
        Bond,
        ETF,
        TBill,
        Spot,
        Corporate,
        FixedIncome,
        Fund,
        Synthetic,
        Index,
        IndicativeIndex
    }
}
