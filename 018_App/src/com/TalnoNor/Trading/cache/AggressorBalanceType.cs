/*
 * Aggressor views coded 0 to 3: buyer, seller, their balance and the total.
 */
namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AggressorBalanceType
    {
        Buyer = 0,
        Seller = 1,
        Balance = 2,
        Total = 3
    }
}
