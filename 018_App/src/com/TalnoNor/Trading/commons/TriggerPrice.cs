/*
 * Trigger price side: Ask is 1 and Bid 2, so 0, the default, matches neither; descriptions are
 * property keys.
 */
namespace com.TalnoNor.Trading.commons
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum TriggerPrice
    {
        [System.ComponentModel.Description("property.Ask")]
        Ask = 1,

        [System.ComponentModel.Description("property.Bid")]
        Bid
    }
}
