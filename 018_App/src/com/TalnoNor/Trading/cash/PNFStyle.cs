/*
 * Two styles, Classic (0, the default) and HighLow (1).
 */
namespace com.TalnoNor.Trading.cash
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum PNFStyle
    {
        Classic,
        HighLow
    }
}
