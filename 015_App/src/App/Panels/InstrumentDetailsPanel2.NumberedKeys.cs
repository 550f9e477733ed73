using com.TalnoNor.Trading.cache.Comissions;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        // The numbered row keys of the row template (GetPanelItems, .3) and of the forbidden-row lists
        // (RemoveForbiddenItems, .7), each the key of the same row under its readable name.
        //
        // Template: the rows in the order GetDetailValue (.5) reads their keys. Where the older rendering
        // of the panel (Panels/InstrumentDetailsPanel.cs) has the same rows, both orders agree: the
        // yield-to-maturity, accrued interest and yield rows carry control type 208 in both (general rows
        // 23, 24, 28 here), the next-holiday row control type 51 (trading row 9). The template has the
        // older one's settlement date (not GetDetailValue's close-out and source symbol rows) and its
        // minimal lot and lot step rows; the bond day counts come last, as in the key list of
        // InstrumentDetailsPanel2.cs. The allow-short row is followed by its two per-product variants,
        // as in the older template.
        private static string GeneralKey01 => KeySymbol;
        private static string GeneralKey02 => KeyDescription;
        private static string GeneralKey03 => KeyIssuer;
        private static string GeneralKey04 => KeyTradingExchange;
        private static string GeneralKey05 => KeyMarketDataExchange;
        private static string GeneralKey06 => KeyInstrumentType;
        private static string GeneralKey07 => KeyBondType;
        private static string GeneralKey08 => KeyBondSubType;
        private static string GeneralKey09 => KeyFractionalTypes;
        private static string GeneralKey10 => KeyBaseInstrument;
        private static string GeneralKey11 => KeyDeliveryMethod;
        private static string GeneralKey12 => KeyContractMonthDate;
        private static string GeneralKey13 => KeyFirstTradeDate;
        private static string GeneralKey14 => KeyLastTradeDate;
        private static string GeneralKey15 => KeyNoticeDate;
        private static string GeneralKey16 => KeySettlementDate;
        private static string GeneralKey17 => KeyStrikePrice;
        private static string GeneralKey18 => KeyTradingBalance;
        private static string GeneralKey19 => KeyMaturityDate;
        private static string GeneralKey20 => KeyFaceValue;
        private static string GeneralKey21 => KeyCouponRate;
        private static string GeneralKey22 => KeyCouponCycle;
        private static string GeneralKey23 => KeyYieldRate;
        private static string GeneralKey24 => KeyAccruedInterest;
        private static string GeneralKey25 => KeyPreviousCouponDate;
        private static string GeneralKey26 => KeyNextCouponDate;
        private static string GeneralKey27 => KeyCurrency;
        private static string GeneralKey28 => KeyYield;
        private static string GeneralKey29 => KeyIsin;
        private static string GeneralKey30 => KeySubCategory;
        private static string GeneralKey31 => KeyCategory;
        private static string GeneralKey32 => KeyExerciseStyle;
        private static string GeneralKey33 => KeyDaysPerMonth;
        private static string GeneralKey34 => KeyDaysPerYear;

        private static string TradingKey01 => KeySessionInfo;
        private static string TradingKey02 => KeyAllowedOperations;
        private static string TradingKey03 => KeyAllowedOrderTypes;
        private static string TradingKey04 => KeyTradingType;
        private static string TradingKey05 => KeyDeliveryStatus;
        private static string TradingKey06 => KeyExchangeSession;
        private static string TradingKey07 => KeyTradingStatus;
        private static string TradingKey08 => KeyTradingHalted;
        private static string TradingKey09 => KeyNextHoliday;
        private static string TradingKey10 => KeyQuoteCurrency;
        private static string TradingKey11 => KeyLotSize;
        private static string TradingKey12 => KeyTickCost;
        private static string TradingKey13 => KeyContractMultiplier;
        private static string TradingKey14 => KeyTickSize;
        private static string TradingKey15 => _MIN_LOT;
        private static string TradingKey16 => KeyMaxOrderQty;
        private static string TradingKey17 => KeyMaxPositionQty;
        private static string TradingKey18 => KeyMaxLotInCash;
        private static string TradingKey19 => KeyMaxPositionQtyPerSymbol;
        private static string TradingKey20 => KeyMaxPositionValuePerSymbol;
        private static string TradingKey21 => KeyQtyPerOrder;
        private static string TradingKey22 => _LOT_STEP;
        private static string TradingKey23 => KeyLowLimit;
        private static string TradingKey24 => KeyHighLimit;
        private static string TradingKey25 => CommissionItem.KEY_ShortSwapInfo;
        private static string TradingKey26 => CommissionItem.KEY_SwapBuy;
        private static string TradingKey27 => CommissionItem.KEY_SwapSell;
        private static string TradingKey28 => _ALLOW_SHORT_POSITIONS_CFD;
        private static string TradingKey29 => _ALLOW_SHORT_POSITIONS_TOTALRETURN;
        private static string TradingKey30 => KeyTradingSessionName;
        private static string TradingKey31 => KeyNormalMarketSize;
        private static string TradingKey32 => KeyAllowOvernight;
        private static string TradingKey33 => KeyEtb;
        private static string TradingKey34 => KeyDeliveryUnit;
        private static string TradingKey35 => KeyLevel1LotSize;
        private static string TradingKey36 => KeyPriceQuoteUnit;
        private static string TradingKey37 => KeyTenderPeriodEndDate;
        private static string TradingKey38 => KeyTenderPeriodStartDate;
        private static string TradingKey39 => KeyTradingUnit;
        // No row that GetDetailValue reads is left for the last template row: a key of its own.
        private const string TradingKey40 = "InstrumentDetailsPanel.TradingKey40";
        private const string ScheduleKey = "InstrumentDetailsPanel.Schedule";

        // Forbidden-row lists: the older rendering's list (PrepareCollumnItemList) in the same order, its
        // per-product triples (plain, marginable, portfolio margin) being the plain, CFD and total-return
        // keys here. The plain maximum position quantity/value rows and the plain margin row stand under
        // their readable names (MaxPositionQtyKey, MaxPositionValueKey, MarginTypeKey) in the lists.
        private static string TradingItemKey1 => KeyAllowedOperations;
        private static string TradingItemKey2 => KeyAllowedOrderTypes;
        private static string TradingItemKey3 => KeyDeliveryStatus;
        private static string TradingItemKey4 => KeyNextHoliday;
        private static string TradingItemKey5 => KeyTickCost;
        private static string TradingItemKey6 => _MIN_LOT;
        private static string TradingItemKey7 => _MIN_LOT_CFD;
        private static string TradingItemKey8 => _MIN_LOT_TR;
        private static string TradingItemKey9 => _MAX_LOT;
        private static string TradingItemKey10 => _MAX_LOT_CFD;
        private static string TradingItemKey11 => _MAX_LOT_TR;
        private static string TradingItemKey12 => _MAX_POSITION_QTY_PER_SYMBOL_CFD;
        private static string TradingItemKey13 => _MAX_POSITION_QTY_PER_SYMBOL_TR;
        private static string TradingItemKey14 => _MAX_POSITION_VALUE_PER_SYMBOL_CFD;
        private static string TradingItemKey15 => _MAX_POSITION_VALUE_PER_SYMBOL_TR;
        private static string TradingItemKey16 => _LOT_STEP;
        private static string TradingItemKey17 => _ALLOW_SHORT_POSITIONS_CFD;
        private static string TradingItemKey18 => _ALLOW_SHORT_POSITIONS_TOTALRETURN;

        private static string MarginItemKey1 => _MARGIN_OVERNIGHT;
        private static string MarginItemKey2 => _MARGIN_DAY;
        private static string MarginItemKey3 => _MARGIN_BUY;
        private static string MarginItemKey4 => _MARGIN_SELL;
        private static string MarginItemKey5 => _MARGIN_DAY_BUY;
        private static string MarginItemKey6 => _MARGIN_DAY_SELL;
        private static string MarginItemKey7 => _MARGIN_OVERNIGHT_BUY;
        private static string MarginItemKey8 => _MARGIN_OVERNIGHT_SELL;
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
