namespace App.Panels
{
    /// <summary>The time range the all-prices table collects its trades over: today's session, or dates the user (or the chart) set.</summary>
    public enum IntervalType
    {
        Today,
        SpecifyDate,
    }
}
