namespace Charting
{
    /// <summary>
    /// What the bars of a series are made of, as the main renderer tells its drawing styles
    /// apart: ticks (from the quote feed, from the time history or from tick history), intraday
    /// bars, bars of a day or more, bars of a custom period, and range bars.
    /// </summary>
    public enum SeriesDataKind
    {
        Tick,
        TicFromTime,
        TicFromHistory,
        Intraday,
        Interval,
        UnfixedInterval,
        Range,
    }
}
