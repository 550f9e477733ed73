/*
 * Cycle of a VWAP calculation: Custom (0, the default) or Intraday (1).
 */
namespace com.TalnoNor.Trading.VWAP
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum VWAPCalculationCycle
    {
        Custom,
        Intraday
    }
}
