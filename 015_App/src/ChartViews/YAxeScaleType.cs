namespace ChartViews
{
    /// <summary>
    /// How the performance charts group the trades along their time axis: one point per trade, or
    /// the trades summed per hour, per day or per month (the chart's scale buttons).
    /// </summary>
    public enum YAxeScaleType
    {
        TRADES,
        HOUR,
        DAY,
        MONTH
    }
}
