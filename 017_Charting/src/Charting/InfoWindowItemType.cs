namespace Charting
{
    /// <summary>
    /// The lines the data box and the info windows can show.
    /// </summary>
    public enum InfoWindowItemType
    {
        Date = 0,
        PortfolioBalance = 1,
        Drawdown = 2,
        Funding = 3,
        Countdown = 4,
        DailyChange = 5,
        Bars = 6,
        Time = 7,
        Open = 8,
        High = 9,
        Low = 10,
        Close = 11,
        HighLow = 12,
        Change = 13,
        Ticks = 14,
        Volume = 15,
        Ask = 16,
        Bid = 17,
        IntrinsicPnL = 18,
        PnL = 19,
        Delta = 20,
        Gamma = 21,
        Vega = 22,
        Theta = 23,
        Rho = 24,
        WhatIf = 25,
    }
}
