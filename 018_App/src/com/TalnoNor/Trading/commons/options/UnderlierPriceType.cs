/*
 * Underlier price used: Forward (0, the default) or CurrentLast (1).
 */
namespace com.TalnoNor.Trading.commons.options
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum UnderlierPriceType
    {
        Forward, CurrentLast
    }
}
