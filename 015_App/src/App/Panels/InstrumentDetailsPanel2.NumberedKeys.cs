using com.TalnoNor.Trading.cache.Comissions;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        private static string TradingKey15 => _MIN_LOT;
        private static string TradingKey17 => KeyMaxPositionQty;
        private static string TradingKey21 => KeyQtyPerOrder;
        private static string TradingKey22 => _LOT_STEP;
        private static string TradingKey25 => CommissionItem.KEY_ShortSwapInfo;
        private static string TradingKey26 => CommissionItem.KEY_SwapBuy;
        private static string TradingKey27 => CommissionItem.KEY_SwapSell;
        private static string TradingKey28 => _ALLOW_SHORT_POSITIONS_CFD;
        private static string TradingKey29 => _ALLOW_SHORT_POSITIONS_TOTALRETURN;
        // No row that GetDetailValue reads is left for the last template row: a key of its own.
        private const string TradingKey40 = "InstrumentDetailsPanel.TradingKey40";
        private const string ScheduleKey = "InstrumentDetailsPanel.Schedule";
        private static string TradingItemKey7 => _MIN_LOT_CFD;
        private static string TradingItemKey8 => _MIN_LOT_TR;
        private static string TradingItemKey10 => _MAX_LOT_CFD;
        private static string TradingItemKey11 => _MAX_LOT_TR;
        private static string TradingItemKey12 => _MAX_POSITION_QTY_PER_SYMBOL_CFD;
        private static string TradingItemKey13 => _MAX_POSITION_QTY_PER_SYMBOL_TR;
        private static string TradingItemKey14 => _MAX_POSITION_VALUE_PER_SYMBOL_CFD;
        private static string TradingItemKey15 => _MAX_POSITION_VALUE_PER_SYMBOL_TR;
        private static string MarginItemKey3 => _MARGIN_BUY;
        private static string MarginItemKey5 => _MARGIN_DAY_BUY;
        private static string MarginItemKey6 => _MARGIN_DAY_SELL;
        private static string MarginItemKey7 => _MARGIN_OVERNIGHT_BUY;
        private static string MarginItemKey9 => _MARGIN_CFD;
        private static string MarginItemKey10 => _MARGIN_OVERNIGHT_CFD;
        private static string MarginItemKey11 => _MARGIN_DAY_CFD;
        private static string MarginItemKey12 => _MARGIN_BUY_CFD;
        private static string MarginItemKey13 => _MARGIN_SELL_CFD;
        private static string MarginItemKey14 => _MARGIN_DAY_BUY_CFD;
        private static string MarginItemKey15 => _MARGIN_DAY_SELL_CFD;
        private static string MarginItemKey16 => _MARGIN_OVERNIGHT_BUY_CFD;
        private static string MarginItemKey17 => _MARGIN_OVERNIGHT_SELL_CFD;
        private static string MarginItemKey18 => _MARGIN_TR;
        private static string MarginItemKey19 => _MARGIN_OVERNIGHT_TR;
        private static string MarginItemKey20 => _MARGIN_DAY_TR;
        private static string MarginItemKey21 => _MARGIN_BUY_TR;
        private static string MarginItemKey22 => _MARGIN_SELL_TR;
        private static string MarginItemKey23 => _MARGIN_DAY_BUY_TR;
        private static string MarginItemKey24 => _MARGIN_DAY_SELL_TR;
        private static string MarginItemKey25 => _MARGIN_OVERNIGHT_BUY_TR;
        private static string MarginItemKey26 => _MARGIN_OVERNIGHT_SELL_TR;
    }
}
