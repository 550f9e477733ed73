namespace Switchers
{
    /// <summary>The two choices of the day/week switcher: a single day, or its whole week.</summary>
    public enum DayWeekSwitcherMode
    {
        Day,
        Week
    }
}
