/*
 * Declares four int-backed enums of protocol, error and state codes. Each starts with numbered
 * CodeN, ErrorN or StateN members, and some then add readable aliases that share those values, so
 * members are told apart by number and not by name. ProtocolCode gives the request kinds names for
 * Code0 and Code100 to Code141, ErrorCodeB names four property subjects, and ConnectionState names
 * report severities.
 */
namespace App.Messages2
{
    /// <summary>
    /// The numbered members run 0 to 2 and then 100 to 143 without gaps; a new kind needs a fresh
    /// number, because reusing one only adds an alias to an existing member.
    /// </summary>
    public enum ProtocolCode : int
    {
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code100 = 100,
        Code101 = 101,
        Code102 = 102,
        Code103 = 103,
        Code104 = 104,
        Code105 = 105,
        Code106 = 106,
        Code107 = 107,
        Code108 = 108,
        Code109 = 109,
        Code110 = 110,
        Code111 = 111,
        Code112 = 112,
        Code113 = 113,
        Code114 = 114,
        Code115 = 115,
        Code116 = 116,
        Code117 = 117,
        Code118 = 118,
        Code119 = 119,
        Code120 = 120,
        Code121 = 121,
        Code122 = 122,
        Code123 = 123,
        Code124 = 124,
        Code125 = 125,
        Code126 = 126,
        Code127 = 127,
        Code128 = 128,
        Code129 = 129,
        Code130 = 130,
        Code131 = 131,
        Code132 = 132,
        Code133 = 133,
        Code134 = 134,
        Code135 = 135,
        Code136 = 136,
        Code137 = 137,
        Code138 = 138,
        Code139 = 139,
        Code140 = 140,
        Code141 = 141,
        /// <summary>
        /// The kind of a request reported to the order log: not connected, then the requests in
        /// the order the executor reports them (SendReport).
        /// </summary>
        NotConnected = Code0,
        /// <summary>
        /// Each alias holds the same value as its CodeN member, so Enum.ToString, GetName or a
        /// parse-then-print round trip may return either name; compare values, not strings.
        /// </summary>
        OrderCancelRequest = Code100,
        OrderReplaceRequest = Code101,
        PositionCloseRequest = Code102,
        MutualCloseRequest = Code103,
        ReversePositionRequest = Code104,
        ModifyOrderRequest = Code105,
        ModifyPositionRequest = Code106,
        OrderPlacingRequest = Code107,
        MarketOrderPlacingRequest = Code108,
        LimitOrderPlacingRequest = Code109,
        StopOrderPlacingRequest = Code110,
        StopLimitOrderPlacingRequest = Code111,
        OcoOrderPlacingRequest = Code112,
        TrailingStopOrderPlacingRequest = Code113,
        ManualOrderPlacingRequest = Code114,
        TpOrderPlacingRequest = Code115,
        SlOrderPlacingRequest = Code116,
        TrStopLossOrderPlacingRequest = Code117,
        MarketOrderCancelRequest = Code118,
        LimitOrderCancelRequest = Code119,
        StopOrderCancelRequest = Code120,
        StopLimitOrderCancelRequest = Code121,
        OcoOrderCancelRequest = Code122,
        TrailingStopOrderCancelRequest = Code123,
        ManualOrderCancelRequest = Code124,
        TpOrderCancelRequest = Code125,
        SlOrderCancelRequest = Code126,
        TrStopLossOrderCancelRequest = Code127,
        MarketOrderReplaceRequest = Code128,
        LimitOrderReplaceRequest = Code129,
        StopOrderReplaceRequest = Code130,
        StopLimitOrderReplaceRequest = Code131,
        OcoOrderReplaceRequest = Code132,
        TrailingStopOrderReplaceRequest = Code133,
        ManualOrderReplaceRequest = Code134,
        TpOrderReplaceRequest = Code135,
        SlOrderReplaceRequest = Code136,
        TrStopLossOrderReplaceRequest = Code137,
        RollbackPositionRequest = Code138,
        PositionExerciseRequest = Code139,
        PositionExerciseCancelRequest = Code140,
        ModifyProductTypeRequest = Code141,
        /// <summary>
        /// Code142 and Code143 come after the aliases and have no readable name, and neither do
        /// Code1 and Code2.
        /// </summary>
        Code142 = 142,
        Code143 = 143
    }

    /// <summary>
    /// No member is 0, so default(ErrorCodeA) or an unset field holds 0, which Enum.IsDefined
    /// reports as false and ToString prints as "0".
    /// </summary>
    public enum ErrorCodeA : int
    {
        Error3 = 3,
        Error8 = 8,
        Error9 = 9,
        Error10 = 10,
        Error11 = 11,
        Error12 = 12
    }

    /// <summary>
    /// Undefined is -1 so that it stays apart from the 0-based codes; default(ErrorCodeB) is 0,
    /// which is Code0 and Account, not Undefined.
    /// </summary>
    public enum ErrorCodeB : int
    {
        Undefined = -1,
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code97 = 97,
        // What a property message is about.
        Account = Code0,
        User = Code1,
        UserGroup = Code2,
        FeatureFlag = Code3
    }

    /// <summary>
    /// State0 is the default, 0.
    /// </summary>
    /// <summary>
    /// Severity of a report: information, warning or error.
    /// </summary>
    public enum ConnectionState : int
    {
        /// <summary>
        /// Information and Debug both equal State0 (0), so nothing that holds this value can tell
        /// the two apart; Warning is 1 and Error is 2.
        /// </summary>
        State0 = 0,
        State1 = 1,
        State2 = 2,
        Information = State0,
        Debug = State0,
        Warning = State1,
        Error = State2
    }
}
