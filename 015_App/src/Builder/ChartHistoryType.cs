namespace Builder
{
    /// <summary>
    /// The history a back test's bars are built from, by the program's chart history type numbers: the instrument's
    /// default (0), the bid (1), the ask with the bid (1000), the mid price (1001, a quote-built history under the
    /// name Last), and the trades (4).
    /// </summary>
    public enum ChartHistoryType
    {
        ByInstrument = 0,
        /// <summary>The instrument's default (= ByInstrument), under the name the back test's chart settings use.</summary>
        Default = ByInstrument,
        Bid = 1,
        BidAsk = 1000,
        Last = 1001,
        Trades = 4
    }
}
