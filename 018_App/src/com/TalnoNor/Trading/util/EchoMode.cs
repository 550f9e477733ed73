namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// How much of a time span Utils.FormatValueToTimeSpan writes: Full is every unit, from days down to the
    /// part below a second (the script profiler's run times, mostly well under a second).
    /// </summary>
    public enum EchoMode
    {
        Full
    }
}
