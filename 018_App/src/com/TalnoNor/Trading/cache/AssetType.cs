/*
 * Serializable asset classes with implicit codes 0 to 3, so reordering members changes stored
 * values.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AssetType
    {
        CURRENCY,
        SHARES,
        COMMODITIES,
        CRYPTO_CCY
    }
}
