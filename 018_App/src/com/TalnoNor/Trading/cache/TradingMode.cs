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
        CAMaintenance,
        // The instrument details panel's names: online trading is FullyOpen; market-maker online and
        // request-for-quote-only trading have no code of this server (local keys no instrument carries).
        ONLINE = FullyOpen,
        ONLINE_MM = -1,
        RFQ_ONLY = -2
    }
}
