namespace Charting
{
    /// <summary>
    /// A drawing lists the periods it is shown on by their period codes (TimeframeList compares a
    /// time frame's Period with them as they are), so a series' period is its own code there.
    /// </summary>
    public static class PeriodCodeNames
    {
        public static int ToDrawingToolsAPP(this int period)
        {
            return period;
        }
    }
}
