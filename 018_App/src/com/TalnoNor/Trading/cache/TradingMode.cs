using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum TradingMode
    {
        FullyClosed,
        FullyOpen,
        TradingHalt,
        LiquidationOnly,
        CAMaintenance
    }
}
