namespace Optimization
{
    /// <summary>
    /// How the back-tester makes its quotes from the history: from 1-minute or daily bars (their close, open,
    /// or open/high/low/close in turn), from ticks, or the shareholders' business modelling. The values run
    /// from 0 without gaps, as BackTestSettings lists them; BuilderSettings.PeriodToLabel/ParsePeriod give
    /// the labels. The other names are the same schemes as BackTestSettings calls them: BidAsk is the tick
    /// scheme (the bid/ask quotes themselves), and the three bar-based schemes, for which GetTimeFrame asks
    /// for daily (1440-minute) history, are the daily ones.
    /// </summary>
    public enum ModellingScheme
    {
        ALTSpan1mClose = 0,
        ALTSpan1mOpen = 1,
        ALTSpan1mHLCO = 2,
        ALTSpan1DClose = 3,
        ALTSpan1DOpen = 4,
        ALTSpan1DHLCO = 5,
        ALTSpanTick = 6,
        Business = 7,
        BidAsk = ALTSpanTick,
        FromMinuteBars = ALTSpan1DClose,
        FromFiveMinuteBars = ALTSpan1DOpen,
        FromFifteenMinuteBars = ALTSpan1DHLCO
    }
}
