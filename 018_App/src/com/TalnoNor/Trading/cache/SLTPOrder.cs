/*
 * Three kinds coded SL 0, TP 1 and SLL 2.
 */
namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum SLTPOrder
    {
        SL = 0,
        TP,
        SLL
    }
}
