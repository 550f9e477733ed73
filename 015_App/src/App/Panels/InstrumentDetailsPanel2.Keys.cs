namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        // The row keys under the names GetDetailValue reads; each is the key of the same row in
        // the key list of InstrumentDetailsPanel2.cs, or a key of its own where that list has
        // no such row (read through properties: the static fields of the pieces initialise in no
        // fixed order). The four session rows (session info, exchange session, trading status, trading
        // session name) sit where the older rendering (Panels/InstrumentDetailsPanel.cs) has its trading
        // status, current session, session status and exchange trade session rows, in the same order.
        private static string KeySymbol => _SYMBOL;
        private static string KeyDescription => _DESCRIPTION;
        private static string KeyIssuer => _ISSUER;
        private static string KeyTradingExchange => _EXCHANGE_TRADING;
        private static string KeyMarketDataExchange => _EXCHANGE_MARKET_DATA;
        private static string KeyInstrumentType => _ASSET_CLASS;
        private static string KeyBondType => _BOND_TYPE;
        private static string KeyBondSubType => _BOND_SUB_TYPE;
        private static string KeyFractionalTypes => _FRACTIONAL_TYPES;
        private static string KeyBaseInstrument => _UNDERLIER;
        private static string KeyDeliveryMethod => _DELIVERY_METHOD;
        private static string KeyContractMonthDate => _CONTACT_MONTH;
        private static string KeyFirstTradeDate => _FIRST_TRADE_DATE;
        private static string KeyLastTradeDate => _LAST_TRADE_DATE;
        private static string KeyNoticeDate => _NOTICE_DATE;
        private static string KeySettlementDate => _SETTLEMENT_DATE;
        private static string KeyAutoCloseDate => _CLOSE_OUT_DEADLINE;
        private static string KeyStrikePrice => _STRIKE_PRICE;
        private static string KeyTradingBalance => _TRADING_BALANCE;
        private static string KeyMaturityDate => _MATURITY_DATE;
        private static string KeyFaceValue => _FACE_VALUE;
        private static string KeyCouponRate => _COUPON_RATE;
        private static string KeyCouponCycle => _COUPON_CYCLE;
        private static string KeyYieldRate => _YTM;
        private static string KeyAccruedInterest => _ACCRUED_INTEREST;
        private static string KeyDaysPerMonth => _BOND_DAYS_PER_MONTH;
        private static string KeyDaysPerYear => _BOND_DAYS_PER_YEAR;
        private static string KeyPreviousCouponDate => _PREVIOUS_PAYMENT_DATE;
        private static string KeyNextCouponDate => _NEXT_PAYMENT_DATE;
        private static string KeyCurrency => _EXP1;
        private static string KeyYield => _YIELD;
        private static string KeyIsin => _ISIN;
        private static string KeyCategory => _INSTRUMENT_SECTOR;
        private static string KeySubCategory => _INSTRUMENT_INDUSTRY;
        private static string KeyExerciseStyle => _OPTION_EXERCISE_STYLE;
        private static string KeyAllowedOperations => _ALLOWED_OPERATIONS;
        private static string KeyAllowedOrderTypes => _ALLOWED_ORDER_TYPES;
        private static string KeyTradingType => _PRODUCT_TYPE;
        private static string KeyDeliveryStatus => _DELIVERY_STATUS;
        private static string KeyExchangeSession => _CURRENT_SESSION;
        private static string KeyTradingStatus => _SESSION_STATUS;
        private static string KeyTradingHalted => _TRADINGD_BLOCKED_ON_SESSION;
        private static string KeyNextHoliday => _NEXT_HOLIDAY;
        private static string KeyQuoteCurrency => _QUOTIONG_CURRENCY;
        private static string KeyLotSize => _LOT_SIZE_CONTRACT_MULTIPLIER;
        private static string KeyTickCost => _TICK_COST;
        private static string KeyContractMultiplier => _CONTRACT_MULTIPLIER;
        private static string KeyTickSize => _TICK_SIZE;
        private static string KeyMaxOrderQty => _MAX_LOT;
        private static string KeyMaxLotInCash => _MAX_LOT_IN_CASH;
        private static string KeyMaxPositionQtyPerSymbol => _MAX_POSITION_QTY_PER_SYMBOL;
        private static string KeyMaxPositionValuePerSymbol => _MAX_POSITION_VALUE_PER_SYMBOL;
        private static string KeyHighLimit => _HI_LIMIT;
        private static string KeyLowLimit => _LOW_LIMIT;
        private static string KeyNormalMarketSize => _NORMAL_MARKET_SIZE;
        private static string KeyAllowOvernight => _ALLOW_OVERNIGHT_TRADING;
        private static string KeyTradingSessionName => _EXCHANGE_TRADE_SESSION;
        private static string KeyEtb => _ETB;
        private static string KeyTradingUnit => _TRADING_UNIT;
        private static string KeyPriceQuoteUnit => _PRICE_QUOTE_UNIT;
        private static string KeyDeliveryUnit => _DELIVERY_UNIT;
        private static string KeyLevel1LotSize => _LOT_SIZE;
        private static string KeyTenderPeriodStartDate => _TENDER_PERIOD_START_DATE;
        private static string KeyTenderPeriodEndDate => _TENDER_PERIOD_END_DATE;
        private static string KeyMarginInfo => _MARGIN_BY_Account;
        private static string KeyInitMargin => _MARGIN;
        private static string KeyMarginPrefix => _MARGIN;
        private static string KeyShortMarginPrefix => _MARGIN_SELL;
        private static string KeyOvernightMarginPrefix => _MARGIN_OVERNIGHT;
        private static string KeyOvernightShortMarginPrefix => _MARGIN_OVERNIGHT_SELL;
        private static string KeyIntradayMarginPrefix => _MARGIN_DAY;
        private static string KeyLeveragePrefix => _LEVERAGE;
        private static string KeyCustodialPlan => _CUSTODIAL_FEE;
        private static string KeyShortPositionInterest => _SHORT_POSITION_INTEREST;
        private const string KeySourceSymbol = "InstrumentDetailsPanel.SourceSymbol";
        private static string KeySessionInfo => _TRADING_STATUS;
        private const string KeyMaxPositionQty = "InstrumentDetailsPanel.MaxPositionQty";
        private const string KeyQtyPerOrder = "InstrumentDetailsPanel.QtyPerOrder";
        private const string KeyPriceChangeUp = "InstrumentDetailsPanel.PriceChangeUp";
        private const string KeyPriceChangeDown = "InstrumentDetailsPanel.PriceChangeDown";
        private const string KeyOvernightMarginPrefix2 = "InstrumentDetailsPanel.MarginOvernight2";
        private const string KeyMarginPrefix2 = "InstrumentDetailsPanel.Margin2";
        private const string KeyShortMarginPrefix2 = "InstrumentDetailsPanel.MarginSell2";
        private const string KeyMarginPrefix3 = "InstrumentDetailsPanel.Margin3";
    }
}
