/*
 * Renko styles, classic and high-low, each also in an advanced form, coded 0 to 3.
 */
namespace com.TalnoNor.Trading.cash
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum RenkoStyle
    {
        Classic,
        HighLow,
        AdvancedClassic,
        AdvancedHighLow
    }
}
