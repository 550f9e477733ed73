using com.TalnoNor.Trading.cache.Comissions;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        private static string TradingKey25 => CommissionItem.KEY_ShortSwapInfo;
        private static string TradingKey26 => CommissionItem.KEY_SwapBuy;
        private static string TradingKey27 => CommissionItem.KEY_SwapSell;
        // No row that GetDetailValue reads is left for the last template row: a key of its own.
        private const string TradingKey40 = "InstrumentDetailsPanel.TradingKey40";
        private const string ScheduleKey = "InstrumentDetailsPanel.Schedule";
    }
}
