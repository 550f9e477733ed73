using Charting;

namespace com.TalnoNor.Trading
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum IsAllowedResponceReason
    {
        /// <summary>
        /// Each value is fixed; new reasons take the next number after 42.
        /// </summary>
        [LocalizedDescription("Unknown")]
        Unknown = 0,
        [LocalizedDescription("LockTrading")]
        LockTrading = 1,
        [LocalizedDescription("RuleFunctionTrading")]
        RuleFunctionTrading = 2,
        [LocalizedDescription("RuleClosePositionDisable")]
        RuleClosePositionDisable = 3,
        [LocalizedDescription("InstrumentTradingMode")]
        InstrumentTradingMode = 4,
        [LocalizedDescription("NoLastQuote")]
        NoLastQuote = 5,
        [LocalizedDescription("NoAskPrice")]
        NoAskPrice = 6,
        [LocalizedDescription("NoBidPrice")]
        NoBidPrice = 7,
        [LocalizedDescription("OrderTypeNotAllowedBySession")]
        OrderTypeNotAllowedBySession = 8,
        [LocalizedDescription("RouteNotRunning")]
        RouteNotRunning = 9,
        [LocalizedDescription("OperationNotAllowedBySession")]
        OperationNotAllowedBySession = 10,
        [LocalizedDescription("OperationNotAllowedByOrderType")]
        OperationNotAllowedByOrderType = 11,
        [LocalizedDescription("NotVisibleInstrumentRoute")]
        NotVisibleInstrumentRoute = 12,
        [LocalizedDescription("NotAllowedRouteOrderType")]
        NotAllowedRouteOrderType = 13,
        [LocalizedDescription("NotClosablePosition")]
        NotClosablePosition = 14,
        [LocalizedDescription("RuleSlTpNotAllowed")]
        RuleSlTpNotAllowed = 15,
        [LocalizedDescription("ExecuteAtMarketNotAllowedForSlTp")]
        ExecuteAtMarketNotAllowedForSlTp = 16,
        [LocalizedDescription("NotAllowedByOrderStaus")]
        NotAllowedByOrderStaus = 17,
        [LocalizedDescription("NotAllowOpenPositionRule")]
        NotAllowOpenPositionRule = 18,
        [LocalizedDescription("RuleFunctionSelfTrading")]
        RuleFunctionSelfTrading = 19,
        [LocalizedDescription("InstrumentForAccountDelivery")]
        InstrumentForAccountDelivery = 20,
        [LocalizedDescription("WrongTraidingPositionType")]
        WrongTraidingPositionType = 21,
        [LocalizedDescription("RuleOCO")]
        RuleOCO = 22,
        [LocalizedDescription("RuleTrStop")]
        RuleTrStop = 23,
        [LocalizedDescription("NotLoadCache")]
        NotLoadCache = 24,
        [LocalizedDescription("RuleAdministration")]
        RuleAdministration = 25,
        [LocalizedDescription("PositionsAdmin")]
        PositionsAdmin = 26,
        [LocalizedDescription("WrongAccount")]
        WrongAccount = 27,
        [LocalizedDescription("CustomReason")]
        CustomReason = 28,
        [LocalizedDescription("NotSupportedTIF")]
        NotSupportedTIF = 29,
        [LocalizedDescription("ExecuteAtMarketNotAllowedForBindOrders")]
        ExecuteAtMarketNotAllowedForBindOrders = 30,
        [LocalizedDescription("ExecuteAtMarketNotAllowedOrderType")]
        ExecuteAtMarketNotAllowedOrderType = 31,
        [LocalizedDescription("LockTradingByPassword")]
        LockTradingByPassword = 32,
        /// <summary>
        /// From here the member names gain a NotAllowed prefix that the description key lacks, so
        /// the key does not always equal the member name.
        /// </summary>
        [LocalizedDescription("PositionCloseOnly")]
        NotAllowedPositionCloseOnly = 33,
        [LocalizedDescription("ReceivedBy")]
        NotAllowedReceivedBy = 34,
        [LocalizedDescription("Counterparty")]
        NotAllowedCounterparty = 35,
        [LocalizedDescription("NotAllowedForTrades")]
        NotAllowedForTrades = 36,
        [LocalizedDescription("NotAllowedMoreThanOnePositionAreSelected")]
        NotAllowedMoreThanOnePositionAreSelected = 37,
        [LocalizedDescription("NotAllowedPendingForExercise")]
        NotAllowedPendingForExercise = 38,
        [LocalizedDescription("NotAllowedCorporateActionPositions")]
        NotAllowedCorporateActionPositions = 39,
        [LocalizedDescription("NotAllowedNoInstrumentSelected")]
        NotAllowedNoInstrumentSelected = 40,
        [LocalizedDescription("NotAllowedMaxLotHasBeenReached")]
        NotAllowedMaxLotHasBeenReached = 41,
        [LocalizedDescription("NotAllowedProtectedStopLimit")]
        NotAllowedProtectedStopLimit = 42,
        /// <summary>
        /// No last quote on the side the order needs (the ask for a buy, the bid for a sell).
        /// </summary>
        NoLastAskQuote = NoAskPrice,
        NoLastBidQuote = NoBidPrice
    }
}
