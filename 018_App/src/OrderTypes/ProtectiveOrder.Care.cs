namespace OrderTypes
{
    public partial class ProtectiveOrder
    {
        /// <summary>The text attached to a care (manually worked) order: the order message's comment (the orders table's
        /// "CareComment" column).</summary>
        public string GetCareComment() => Comment;

        /// <summary>The orders panel's name of the same cell's text (= GetCareComment).</summary>
        public string GetStopLimitError() => GetCareComment();

        /// <summary>The scalper's name of the expiry (= GetExpirationDate, the ExpireTime).</summary>
        public System.DateTime GetExpireDate() => ExpireTime;

        /// <summary>
        /// A stop- or limit-type order: the types the stop-loss check counts as stops (10073, 10072, 10034,
        /// 10033) or the take-profit check as limits (10030, 10071).
        /// </summary>
        public bool IsStopOrLimitOrder() => IsStopOrder() || OrderType == 10033 || OrderType == 10030 || OrderType == 10071;
    }
}
