/*
 * Comparison an alert applies, byte-coded 0 to 3: strictly more or less, or either with equality.
 */
namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertCondition : byte
    {
        More,
        Less,
        MoreOrEqual,
        LessOrEqual
    }
}
