namespace ChartViews
{
    /// <summary>
    /// How the performance charts group the trades along their time axis: one point per trade, or
    /// the trades summed per hour, per day or per month (the chart's scale buttons, whose
    /// Charting.ScaleType each value is).
    /// </summary>
    public enum YAxeScaleType
    {
        TRADES = Charting.ScaleType.Trade,
        HOUR = Charting.ScaleType.Hour,
        DAY = Charting.ScaleType.Day,
        MONTH = Charting.ScaleType.Month
    }
}
