/*
 * Product kinds with codes 0, 1, 2 and 4; General is 0, the default.
 */
namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ProductType
    {
        General = 0,
        Intraday = 1,
        Delivery = 2,
        CorporateAction = 4
    }
}
