namespace ChartTools2
{
    /// <summary>
    /// Which price of the bars a harmonic pattern is searched in: the numbers are the columns of
    /// the bar series (1 open, 2 close, 3 high, 4 low, 8 medium, 9 typical, 10 weighted), as the
    /// price combo stores them; mixed takes the lows for bottoms and the highs for tops.
    /// </summary>
    public enum PatternType
    {
        Open = 1,
        Close = 2,
        High = 3,
        Low = 4,
        Medium = 8,
        Typical = 9,
        Weighted = 10,
        mixed = 83,
        HighLow = mixed
    }
}
