namespace TradeHistory
{
    using com.TalnoNor.Trading;

    /// <summary>
    /// The names the panels and order forms build and read a check result by (they call it a
    /// validation result): allowed results, denials with a text or a reason, and the outcome and
    /// its text.
    /// </summary>
    public partial class TradeAccessResult
    {
        /// <summary>Reads the reasons' texts again (LoadReasonMessages), as the main window does after the language changes.</summary>
        public static void ResetCache() => LoadReasonMessages();

        /// <summary>The checked item passed (the positions panel's name of IsAllowed).</summary>
        public bool HasMatch => IsAllowed;

        public bool isActive => IsAllowed;

        public static TradeAccessResult Success() => CreateAllowed();
        public static TradeAccessResult Successfully() => CreateAllowed();
        public static TradeAccessResult DefaultTrue() => CreateAllowed();

        public static TradeAccessResult Fail(string reason) => Create(reason);
        public static TradeAccessResult Failed(string reason) => Create(reason);
        public static TradeAccessResult Failure(string reason) => Create(reason);
        public static TradeAccessResult Error(string reason) => Create(reason);
        public static TradeAccessResult Deny(string reason) => Create(reason);
        public static TradeAccessResult NotAllowed(string reason) => Create(reason);
        public static TradeAccessResult NotAllowed(IsAllowedResponceReason reason) => Create(reason);
        public static TradeAccessResult PlainMessage(string reason) => Create(reason);
        public static TradeAccessResult CreateIsAllowedResponse(string reason) => Create(reason);
        public static TradeAccessResult Denied(IsAllowedResponceReason reason) => Create(reason);
        public static TradeAccessResult Denied(string reason) => Create(reason);

        public bool IsValid => IsAllowed;
        public bool TradingAllowed => IsAllowed;
        public bool IsTrading => IsAllowed;
        public bool Result => IsAllowed;
        public bool Value => IsAllowed;
        public bool IsRestricted => !IsAllowed;

        public string GetMessage() => Message;
        public string GetReason() => Message;
        public string GetReasonText() => Message;
        public string GetErrorText() => Message;
        public string GetRestriction() => Message;
        public string GetAllowedTime() => Message;
    }
}
