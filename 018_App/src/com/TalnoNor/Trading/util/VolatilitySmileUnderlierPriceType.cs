/*
 * Smile axis kinds: strike prices is 0 (the default) and delta is 1.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum VolatilitySmileUnderlierPriceType {
        StrikePrices = 0,
        Delta = 1,
    }
}
