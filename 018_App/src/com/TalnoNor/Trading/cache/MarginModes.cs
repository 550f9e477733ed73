/*
 * Serializable margin modes coded 0 to 2: loss only, profit and loss, or profit in available
 * margin.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum MarginModes
    {
        USE_LOSS,
        USE_PROFIT_LOSS,
        USE_PROFIT_IN_MARGIN_AVAILABLE
    }
}
