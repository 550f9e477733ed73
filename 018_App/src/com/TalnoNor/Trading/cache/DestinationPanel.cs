/*
 * Panel a target belongs to: Synthetic, Spreads or Trading, coded 0 to 2.
 */
namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DestinationPanel
    {
        Synthetic,
        Spreads,
        Trading
    }
}
