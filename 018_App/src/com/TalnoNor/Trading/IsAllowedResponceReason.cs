/*
 * Reasons a trading action is not allowed, each code set explicitly; every code from 0 to 58
 * carries a LocalizedDescription key for its text, while the two names at the end carry none. The
 * codes run without a gap, so a new reason takes the next number and existing ones keep theirs.
 * All keys equal the member name except 33 to 35, whose keys drop the NotAllowed prefix.
 */
using Charting;

namespace com.TalnoNor.Trading
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum IsAllowedResponceReason
    {
        /// <summary>
        /// Code 0 is also the type's default, so an unset reason reads as Unknown.
        /// </summary>
        [LocalizedDescription("Unknown")]
        Unknown = 0,
        /// <summary>
        /// LockTradingByPassword (32) is a separate code, so a test against this value alone does
        /// not match it.
        /// </summary>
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
        /// <summary>
        /// NoLastAskQuote below has this same value 6, so the two names compare equal and ToString
        /// returns only one of them.
        /// </summary>
        [LocalizedDescription("NoAskPrice")]
        NoAskPrice = 6,
        /// <summary>
        /// Likewise shared with NoLastBidQuote (7).
        /// </summary>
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
        /// <summary>
        /// One of three execute-at-market codes, with 30 and 31 below; they are distinct values, so
        /// testing one does not cover the others.
        /// </summary>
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
        /// From here to 35 the key is the member name without its NotAllowed prefix, so name and
        /// key cannot stand in for each other.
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
        // The reasons the positions and orders panels give or test for (the panels' own refusals and the
        // close-check reasons they show with their own texts).
        [LocalizedDescription("NotOnlyOnePositionSelected")]
        NotOnlyOnePositionSelected = 43,
        /// <summary>
        /// Like 43 above, the codes from here to 58 keep the run gap-free, each key equal to its
        /// member name.
        /// </summary>
        [LocalizedDescription("NoPermission")]
        NoPermission = 44,
        [LocalizedDescription("ProOnly")]
        ProOnly = 45,
        [LocalizedDescription("MAMOpenedOrderCanNotBeChanged")]
        MAMOpenedOrderCanNotBeChanged = 46,
        [LocalizedDescription("ReadOnlyMode")]
        ReadOnlyMode = 47,
        /// <summary>
        /// 48 to 50 all start with SetBreakeven_, so a check for any breakeven refusal has to test
        /// all three values.
        /// </summary>
        [LocalizedDescription("SetBreakeven_SelectedFew")]
        SetBreakeven_SelectedFew = 48,
        [LocalizedDescription("SetBreakeven_OPT_EXPIRE")]
        SetBreakeven_OPT_EXPIRE = 49,
        [LocalizedDescription("SetBreakeven_WARR_OR_CFD")]
        SetBreakeven_WARR_OR_CFD = 50,
        [LocalizedDescription("NoResult")]
        NoResult = 51,
        [LocalizedDescription("TradingHalted")]
        TradingHalted = 52,
        [LocalizedDescription("ReasonCodeSort")]
        ReasonCodeSort = 53,
        [LocalizedDescription("ReasonCodeDayNetExceedLimit")]
        ReasonCodeDayNetExceedLimit = 54,
        [LocalizedDescription("ReasonCodeContractsDayNetExceedLimit")]
        ReasonCodeContractsDayNetExceedLimit = 55,
        [LocalizedDescription("IAExternal")]
        IAExternal = 56,
        [LocalizedDescription("IANoBaseSharesFound")]
        IANoBaseSharesFound = 57,
        /// <summary>
        /// Highest code in the enum; the two names after it reuse 6 and 7, so the next new code is
        /// 59.
        /// </summary>
        [LocalizedDescription("IATradingHaltedInTheTradingSessionwide")]
        IATradingHaltedInTheTradingSessionwide = 58,
        /// <summary>
        /// No last quote on the side the order needs (the ask for a buy, the bid for a sell).
        /// </summary>
        NoLastAskQuote = NoAskPrice,
        /// <summary>
        /// A switch can carry a case for only one name of each shared pair (6 and 7); a case for
        /// NoBidPrice also catches a value set as NoLastBidQuote.
        /// </summary>
        NoLastBidQuote = NoBidPrice
    }
}
