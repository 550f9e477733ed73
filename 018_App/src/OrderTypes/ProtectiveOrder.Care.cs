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
    }
}
