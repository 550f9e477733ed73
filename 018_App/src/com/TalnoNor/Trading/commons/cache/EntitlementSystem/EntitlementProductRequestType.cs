/*
 * Entitlement product requests; None is -1, so 0, the default, is Subscribe.
 */
namespace com.TalnoNor.Trading.commons.cache.EntitlementSystem
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum EntitlementProductRequestType
    {
        None = -1,
        Subscribe,
        Unsubscribe,
        Cancel
    }
}
