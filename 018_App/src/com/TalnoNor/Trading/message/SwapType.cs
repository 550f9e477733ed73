/*
 * Serializable swap units: currency is 0 (the default), percent 1 and pips 2.
 */
namespace com.TalnoNor.Trading.message
{
    using System;

    [Serializable]
    public enum SwapType
    {
        SWAP_IN_CURRENCY = 0,
        SWAP_IN_PERCENT = 1,
        SWAP_IN_PIPS = 2
    }
}
