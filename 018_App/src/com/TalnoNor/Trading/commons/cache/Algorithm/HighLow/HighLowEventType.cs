namespace com.TalnoNor.Trading.commons.cache.Algorithm.HighLow
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum HighLowEventType
    {
        /// <summary>
        /// TouchHigh starts at 1, so zero is no event.
        /// </summary>
        TouchHigh = 1,
        TouchLow,
        BreakingHigh,
        BreakingLow,
        // The high/low list's names: a new high or low breaks it, a retest touches it.
        NewHigh = BreakingHigh,
        NewLow = BreakingLow,
        HighRetest = TouchHigh,
        LowRetest = TouchLow
    }
}
